/*
 * Keeps a sky mesh centred on the scene camera and colours its material from the sun's height.
 * Initialize gets a HeavenlyBodies component from this object's children, or adds one, and
 * initializes it, so Sun and Moon exist once the scene is set up. Each frame after the scene is
 * ready, the horizon and zenith colours are sampled at the sun's SkyProgress01. They come from the
 * local weather's sky gradients when the weather is ready and from this component's own gradients
 * otherwise, and are then sent to the material along with the sun direction.
 */
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.World
{
    public sealed class SkyController : IXNORENSceneBehaviour
    {
        private const float DayNightTransitionCutOff = 0.15f;
        
        [OdinSerialize]
        public HeavenlyBodies HeavenlyBodies { get; private set; }
        public Gradient HorizonColor;
        public Gradient SkyColor;

        public Color CurrentHorizonColor { get; private set; }
        public Color CurrentZenithColor { get; private set; }
        
        public HeavenlyBody Sun => HeavenlyBodies.Sun;
        public HeavenlyBody Moon => HeavenlyBodies.Moon;
        
        private Material MaterialInstance { get; set; }

        private void Start()
        {
            var meshRenderer = GetComponent<MeshRenderer>();
            if (meshRenderer == null)
            {
                Logger.Error("Skybox is missing MeshRenderer.");
                return;
            }
            MaterialInstance = meshRenderer.material;
            if (MaterialInstance == null)
            {
                Logger.Error("Skybox renderer is missing material.");
                return;
            }
            // The material copy keeps colour changes off other users of the original material;
            // MaterialInstance stays null if the renderer or its material is missing, which makes
            // UpdateMaterial skip.
            meshRenderer.material = Instantiate(MaterialInstance);
            MaterialInstance = meshRenderer.material;
        }

        public override void Initialize(Scene parentScene)
        {
            base.Initialize(parentScene);
            HeavenlyBodies = gameObject.GetFromChildrenOrAddComponent<HeavenlyBodies>();
            HeavenlyBodies.Initialize(ParentScene);
        }

        private void Update()
        {
            if (!SceneReady()) { return; }
            UpdatePosition();
            UpdateLighting();
            UpdateMaterial();
        }
        
        private void UpdatePosition()
        {
            // Only position follows the camera; rotation and scale are left as they are.
            transform.position = SceneCamera.transform.position;
        }

        private void UpdateMaterial()
        {
            // Both a material and a sun are needed; without them the colours are still computed
            // but not sent.
            if (MaterialInstance == null || HeavenlyBodies?.Sun == null) { return; }
            
            MaterialInstance.SetColor("_HorizonColor", CurrentHorizonColor);
            MaterialInstance.SetColor("_ZenithColor", CurrentZenithColor);
            MaterialInstance.SetVector("_DirectionToSun", HeavenlyBodies.Sun.DirectionToBody);
        }

        private void UpdateLighting()
        {
            var sun = HeavenlyBodies?.Sun;
            if (sun == null)
            {
                // Without a sun the colours keep their previous values, and the warning repeats
                // every frame.
                Logger.Warning("No sun!");
                return;
            }

            if (ParentScene.Environment.Weather.Ready)
            {
                // Weather gradients take precedence; e.g. SkyProgress01 0.5, with the sun on the
                // horizon, samples both gradients at their midpoint.
                CurrentHorizonColor = ParentScene.Environment.Weather.Local.Sky.HorizonColor.Evaluate(sun.SkyProgress01);
                CurrentZenithColor = ParentScene.Environment.Weather.Local.Sky.SkyColor.Evaluate(sun.SkyProgress01);
                return;
            }
            CurrentHorizonColor = HorizonColor.Evaluate(sun.SkyProgress01);
            CurrentZenithColor = SkyColor.Evaluate(sun.SkyProgress01);
        }

    }
}
