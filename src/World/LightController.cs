/*
 * Owns the scene's primary directional light. While the parent scene is active, it creates the
 * light on demand and sets its intensity, colour and direction each frame from the sky's dominant
 * body. It also sets the ambient sky colour from local weather and publishes the light direction
 * as a global shader vector. When the parent scene is inactive, it destroys the light.
 */
using UnityEngine;
using IXNOREN.General.Rendering;

namespace IXNOREN.World
{
    public sealed class LightController : IXNORENSceneBehaviour
    {
        public Light PrimaryDirectionalLight { get; private set; }

        void Update()
        {
            // Waits for weather as well as the scene, because the ambient colour below reads
            // Weather.Local.
            if (!Scene.Ready || Scene?.Environment?.Weather?.Ready != true)
            {
                return;
            }

            // An inactive scene gives up its light, so it stops adding to the lighting; the light
            // is recreated when the scene becomes active again.
            if (!IsParentSceneActive)
            {
                if (PrimaryDirectionalLight != null)
                {
                    Destroy(PrimaryDirectionalLight.gameObject);
                    PrimaryDirectionalLight = null;
                }
                return;
            }
            
            CreatePrimaryDirectionalLight();
            
            float skyProgress = ParentScene.Environment.Sky.HeavenlyBodies.Sun.SkyProgress01;

            var body = ParentScene.Environment.Sky.HeavenlyBodies.DominantBody;

            // With no dominant body, the light falls back to zero intensity and black.
            PrimaryDirectionalLight.intensity = body?.GetLightIntensity() ?? 0;
            PrimaryDirectionalLight.color = body?.GetLightColor() ?? Color.black;
            // The light is placed at the direction vector and then turned toward the origin, so
            // its forward is the opposite of DirectionToBody. A body at (0,1,0) gives a forward of
            // (0,-1,0).
            PrimaryDirectionalLight.transform.position = body?.DirectionToBody ?? Vector3.zero;
            PrimaryDirectionalLight.transform.LookAt(Vector3.zero);

            RenderSettings.ambientSkyColor = ParentScene.Environment.Weather.Local.Light.AmbientColor.Evaluate(skyProgress);

            Vector3 wsDirectionalLightDirection = PrimaryDirectionalLight.transform.forward;
            Shader.SetGlobalVector(ShaderIds.IXNORENPrimaryDirectionalLightDir, wsDirectionalLightDirection);
        }

        private void CreatePrimaryDirectionalLight()
        {
            if (PrimaryDirectionalLight != null)
            {
                return;
            }
            
            // The light is parented to this object, so destroying the controller's GameObject also
            // destroys the light.
            GameObject obj = new GameObject("Primary Directional Light");
            obj.transform.parent = transform;
            PrimaryDirectionalLight = obj.AddComponent<Light>();
            PrimaryDirectionalLight.type = LightType.Directional;
            PrimaryDirectionalLight.shadows = LightShadows.Soft;
            PrimaryDirectionalLight.shadowStrength = 1;
            PrimaryDirectionalLight.shadowNearPlane = 100;
        }
    }
}
