/*
 * Checks each frame whether the readiness test chosen by EnableWhenState passes; once it does, it
 * activates Target and removes this component.
 */
using UnityEngine;

namespace IXNOREN
{
    public sealed class EnableWhenReady : IXNORENBehaviour
    {
        public enum EnableWhen
        {
            SystemsReady,
            SceneReady
        }

        public GameObject Target;
        public EnableWhen EnableWhenState;

        private void Update()
        {
            switch (EnableWhenState)
            {
                case EnableWhen.SystemsReady:
                {
                    if (SystemsReady())
                    {
                        Enable();
                    }
                    break;
                }
                case EnableWhen.SceneReady:
                {
                    if (SceneReady())
                    {
                        Enable();
                    }
                    break;
                }
            }
        }

        private void Enable()
        {
            Target?.SetActive(true);
            // Destroying only this component leaves its GameObject alive and stops further checks;
            // a null Target is skipped, but the component is still removed.
            Destroy(this);
        }
    }
}
