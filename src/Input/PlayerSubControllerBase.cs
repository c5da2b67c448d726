/*
 * Base for the player's per-mode logic sub-controllers. Each one holds the owning
 * PlayerController, its entity as a CharacterEntity, and the controller's systems. The
 * PlayerController calls OnStart when a sub-controller becomes active, OnUpdate and OnFixedUpdate
 * while it stays active, and OnStop when another one replaces it.
 */
using IXNOREN.Entities;

namespace IXNOREN.Input
{
    public abstract class PlayerSubControllerBase
    {
        public CharacterEntity Character { get; }
        public PlayerController Controller { get; }
        public GameManager Systems => Controller.Systems;

        public abstract void OnStart();
        public abstract void OnStop();
        public abstract void OnUpdate();
        public abstract void OnFixedUpdate();

        public PlayerSubControllerBase(PlayerController controller)
        {
            Controller = controller;
            // Null when the controller's entity is not a CharacterEntity.
            Character = controller.Entity as CharacterEntity;
        }
    }
}
