/*
 * Lifecycle contract for system managers: initialize, post-initialize, shut down and report
 * readiness.
 */
using UnityEngine;

namespace IXNOREN
{
    public interface ISystemManager
    {
        public bool IsReady { get; }
        
        public bool Initialize();
        public void PostInitialize();
        public bool Shutdown();
    }
}
