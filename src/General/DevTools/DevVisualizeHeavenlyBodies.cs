/*
 * Mirrors each heavenly body's direction and above-horizon flag into two public dictionaries keyed
 * by the body's GameObject name, refreshed every frame for inspection. IsReady creates both
 * dictionaries only after the scene's sky reports at least one body; until then Update does
 * nothing.
 */
using System.Collections.Generic;
using IXNOREN.World;

namespace IXNOREN.General.DevTools {
    public sealed class DevVisualizeHeavenlyBodies : IXNORENBehaviour {
        public Dictionary<string, UnityEngine.Vector3> DirectionsTo;
        public Dictionary<string, bool> AreAboveWorld;

        private void Update() {
            if (!IsReady()) {
                return;
            }

            foreach (var body in this.Scene.Environment.Sky.HeavenlyBodies.Bodies) {
                // Bodies that share a GameObject name overwrite each other's entries.
                DirectionsTo[body.gameObject.name] = body.DirectionToBody;
                AreAboveWorld[body.gameObject.name] = body.IsAboveHorizon();
            }
        }

        private bool IsReady() {
            if (DirectionsTo != null) {
                return true;
            }

            if((this.Scene?.Environment?.Sky?.HeavenlyBodies?.Bodies?.Count ?? 0) == 0) {
                return false;
            }

            DirectionsTo = new Dictionary<string, UnityEngine.Vector3>();
            AreAboveWorld = new Dictionary<string, bool>();
            return true;
        }
    }
}
