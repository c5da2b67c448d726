/*
 * Once NavigationReady() is true, this component registers its game object as a navigation blocker
 * with bounds modifier (1.5, 0.1, 1.5) and then disables itself. When the entity is destroyed, the
 * blocker is unregistered. When a child hitbox is destroyed, the blocker is unregistered and
 * registered again so it is rebuilt from the object's current state.
 */
namespace IXNOREN.World
{
    public sealed class BlocksNavigation : IXNOREN.Entities.EntityBehaviour
    {
        public bool IsStatic = true;
        private bool RegisteredAsBlocker;

        private void Update()
        {
            if (RegisteredAsBlocker || !NavigationReady() || Entity?.IsDestroyed == true)
            {
                return;
            }

            Systems.World.Navigation.RegisterBlocker(gameObject, IsStatic, new UnityEngine.Vector3(1.5f, 0.1f, 1.5f));
            RegisteredAsBlocker = true;
            // Turning the component off stops Update from running again after registration.
            enabled = false;
        }

        public override void OnEntityDestroyed()
        {
            if (RegisteredAsBlocker)
            {
                Systems.World.Navigation.UnregisterBlocker(gameObject);
                RegisteredAsBlocker = false;
            }
        }

        public override void OnEntityChildDestroyed(IXNOREN.Entities.EntityHitBox destroyHitbox)
        {
            if (RegisteredAsBlocker)
            {
                Systems.World.Navigation.UnregisterBlocker(gameObject);
                Systems.World.Navigation.RegisterBlocker(gameObject, IsStatic, new UnityEngine.Vector3(1.5f, 0.1f, 1.5f));
            }
        }
    }
}
