/*
 * Root of a scene's environment. Initialize finds or adds the wind, sky, light and weather
 * components among its children and initializes each with the parent scene, in that order.
 */
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.World
{
    public sealed class EnvironmentalControls : IXNORENSceneBehaviour
    {
        public WindController Wind;
        
        public SkyController Sky;
        
        public LightController LightController;
        
        public WeatherManager Weather { get; private set; }

        void Start()
        {
            // Turns off Unity's built-in fog through the global RenderSettings, which affects
            // every scene.
            RenderSettings.fog = false;
        }

        public override void Initialize(Scene parentScene)
        {
            // The base call runs first so that ParentScene is set before it is handed to the
            // children.
            base.Initialize(parentScene);
            
            Wind = gameObject.GetFromChildrenOrAddComponent<WindController>(false);
            Wind.Initialize(ParentScene);
            
            Sky = gameObject.GetFromChildrenOrAddComponent<SkyController>(false);
            Sky.Initialize(ParentScene);
            
            LightController = gameObject.GetFromChildrenOrAddComponent<LightController>(false);
            LightController.Initialize(ParentScene);
            
            Weather = gameObject.GetFromChildrenOrAddComponent<WeatherManager>(false);
            Weather.Initialize(ParentScene);
        }
    }
}
