/*
 * Creates the sun and moon from their prefabs under the scene, then each frame works out which
 * body dominates the sky and remembers the one before it. Initialize must run first: it builds the
 * Bodies list and fills Sun and Moon, which Update and GetDominantBody read. The dominant body is
 * the sun while it is above the horizon, otherwise the above-horizon body with the greatest
 * current light intensity, or null when none is up.
 */
using System.Collections.Generic;
using UnityEngine;

namespace IXNOREN.World
{
    public sealed class HeavenlyBodies : IXNORENSceneBehaviour
    {
        public GameObject SunPrefab;
        public GameObject MoonPrefab;
        public List<HeavenlyBody> Bodies;

        public HeavenlyBody Sun { get; private set; }
        public HeavenlyBody Moon { get; private set; }
        public HeavenlyBody DominantBody { get; private set; }
        public HeavenlyBody PreviousDominantBody { get; private set; }
        
        public override void Initialize(Scene parentScene)
        {
            base.Initialize(parentScene);
            Bodies = new List<HeavenlyBody>();
            // Each prefab is tried on its own, so a missing or broken sun still lets the moon be
            // created; a failure only logs a warning.
            if (!InitializeHeavenlyBody(parentScene, SunPrefab)) { Logger.Warning("Failed to initialize sun heavenly body!"); }
            if (!InitializeHeavenlyBody(parentScene, MoonPrefab)) { Logger.Warning("Failed to initialize moon heavenly body!"); }
        }

        /// <summary>
        /// A prefab without a HeavenlyBody component is destroyed again and reported as a failure.
        /// Sun or Moon is set from the component's BodyType, not from which prefab field it came
        /// from.
        /// </summary>
        private bool InitializeHeavenlyBody(Scene parentScene, GameObject prefab)
        {
            if (prefab == null) { return false; }
            
            var heavenlyObject = Instantiate(prefab);
            var heavenlyBody = heavenlyObject.GetComponent<HeavenlyBody>();
            if (heavenlyBody == null)
            {
                Destroy(heavenlyObject);
                return false;
            }
            
            heavenlyObject.transform.parent = parentScene.transform;
            heavenlyBody.Initialize(ParentScene);
            Bodies.Add(heavenlyBody);
            switch (heavenlyBody.BodyType)
            {
                case HeavenlyBodyType.Sun: Sun = heavenlyBody; break;
                case HeavenlyBodyType.Moon: Moon = heavenlyBody; break;
            }
            return true;
        }

        private void Update()
        {
            var dominant = GetDominantBody();
            // PreviousDominantBody changes only when the dominant body switches, so it holds the
            // last different body, which may be null.
            if (dominant != DominantBody)
            {
                PreviousDominantBody = DominantBody;
                DominantBody = dominant;
            }
        }

        private HeavenlyBody GetDominantBody()
        {
            if (Bodies?.Count == 0) { return null; }

            // Prefer the sun when it is above the horizon, otherwise take the above-horizon body with the highest light intensity.
            var maxIntensity = float.MinValue;
            HeavenlyBody dominant = null; 
            if (Sun?.IsAboveHorizon() ?? false) { return Sun; }

            // Starting at float.MinValue with a strict > lets any intensity win over the start,
            // and ties keep the earlier body in Bodies; e.g. two bodies at 0.3 pick the first.
            foreach (var body in Bodies)
            {
                if (!body.IsAboveHorizon()) { continue; }
                var bodyIntensity = body.GetLightIntensity();
                if (bodyIntensity > maxIntensity)
                {
                    maxIntensity = bodyIntensity;
                    dominant = body;
                }
            }
            return dominant;
        }
    }
}
