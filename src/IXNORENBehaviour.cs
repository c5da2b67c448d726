/*
 * Base behaviour that gives subclasses shortcuts to the GameManager singleton, its main scene and
 * a camera, plus readiness checks and optional time-based throttling. A subclass turns throttling
 * on by overriding ShouldThrottle and sets the interval with ThrottleWait. IsUpdateReady combines
 * scene readiness with the throttle, so an Update can return early on one call.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using IXNOREN.World;

namespace IXNOREN
{
    public abstract class IXNORENBehaviour : SerializedMonoBehaviour
    {
        /// <summary>
        /// Time.time of the last call that IsThrottled let through; starts at 0.
        /// </summary>
        private float LastThrottleUpdateTime;
        
        public GameManager Systems => GameManager.Instance;
        
        public Scene Scene => GameManager.Instance?.Scenes?.Main;

        /// <summary>
        /// Falls back to Camera.main when there is no player camera.
        /// </summary>
        public Camera SceneCamera => Systems?.PlayerData?.PlayerCamera ?? Camera.main;
        
        public virtual bool ShouldThrottle => false;
        
        public virtual float ThrottleWait => 1f;
        
        protected bool IsThrottled()
        {
            if (!ShouldThrottle)
            {
                return false;
            }

            // With ThrottleWait 1 and the last pass at 10.0, a call at 10.4 returns true; a call
            // at 11.0 stores 11.0 and returns false. Only a false result updates the stored time,
            // so a second call in the same frame after a pass returns true.
            if (Time.time - LastThrottleUpdateTime < ThrottleWait)
            {
                return true;
            }
            
            LastThrottleUpdateTime = Time.time;
            return false;
        }
        
        protected bool SystemsReady()
        {
            return Systems?.Ready ?? false;
        }

        protected bool NavigationReady()
        {
            return Application.isPlaying && SystemsReady() && Systems.World?.Navigation?.Ready == true;
        }
        
        protected bool SceneReady()
        {
            return Application.isPlaying && SystemsReady() && Scene?.Ready == true;
        }
        
        protected static bool InEditor()
        {
            return !Application.isPlaying;
        }
        
        protected bool IsUpdateReady()
        {
            // SceneReady is checked first, so the throttle timestamp only advances while the scene
            // is ready.
            return SceneReady() && !IsThrottled();
        }
    }
}
