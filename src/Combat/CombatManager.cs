/*
 * Owns the combat events and tracker. Initialize must run before PostInitialize and Shutdown,
 * which both use Tracker; Update skips the tracker while it is still null.
 */
using IXNOREN.Utils;

namespace IXNOREN.Combat
{
    public sealed class CombatManager : IXNORENBehaviour, ISystemManager  
    {
        public const float MaxCombatRange = 50F;
        public CombatEvents Events { get; private set; } = null;
        public CombatTracker Tracker { get; private set; } = null;
        /// <summary>
        /// Reports ready unconditionally, without asking the tracker.
        /// </summary>
        public bool IsReady => true;

        private void Update()
        {
            Tracker?.OnUpdate();
        }

        public bool Initialize()
        {
            Events = new CombatEvents();
            Tracker = GameObjectExtensions.GetOrAddComponent<CombatTracker>(gameObject);
            return true;
        }

        public void PostInitialize()
        {
            Tracker.Setup(this);
        }

        public bool Shutdown()
        {
            Tracker.Shutdown();
            return true;
        }
    }
}
