/*
 * Moves one sun or moon around a circular orbit driven by the scene clock and derives its
 * position, scale, colours and light intensity from its height above the horizon. Update runs four
 * steps in order: the orbit sets DirectionToBody and the two progress values, the transform places
 * and scales the body, the bounds are recentred in front of the camera, and the material step
 * computes colours, intensity and scale. When the local weather is ready, its light gradients
 * replace the body's own colour and intensity settings, while scale always comes from the body's
 * own fields. The Get methods expose these per-frame results to HeavenlyBodies and other readers.
 */
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.World
{
    public class HeavenlyBody : IXNORENSceneBehaviour
    {
        public HeavenlyBodyType BodyType;
        
        [ColorUsage(true, true)]
        public Color HorizonSurfaceColor;
        
        [ColorUsage(true, true)]
        public Color ZenithSurfaceColor;
        
        public Color HorizonLightColor;
        public Color ZenithLightColor;

        public float HorizonIntensity;
        public float ZenithIntensity;

        /// <summary>
        /// The curves map the clamped height DirectionToBody.y (0 at or below the horizon, 1 at
        /// zenith) to a 0–1 blend between the Horizon and Zenith values; the default is the
        /// identity.
        /// </summary>
        public AnimationCurve LightInterpolation = AnimationCurve.Linear(0, 0, 1, 1);  
        public float HorizonScaleFactor = 1;        
        public float ZenithScaleFactor = 1;        
        public AnimationCurve ScaleInterpolation = AnimationCurve.Linear(0, 0, 1, 1);  
        
        public float OrbitPeriod;
        public float OrbitOffset;
        public float ProxyDistanceFromWorld;

        public Vector3 RotationAxis = new Vector3(1,0,0);
        public float RadiansOffsetAt0;

        public Vector3 DirectionToBody { get; private set; }
        public float SkyProgress01 { get; private set; }
        public float VisibleProgress01 { get; private set; }
        
        private MeshRenderer Renderer { get; set; }
        private Color CurrentSurfaceColor;
        private Color CurrentLightColor;
        private float CurrentIntensity;
        private float CurrentScaleFactor;
        /// <summary>
        /// A body exactly on the horizon (y = 0) counts as below it.
        /// </summary>
        public bool IsAboveHorizon() => DirectionToBody.y > 0;

        private void Start()
        {
            Renderer = GetComponentInChildren<MeshRenderer>();
            if (Renderer != null)
            {
                // Gives this body its own material copy so setting _EmissionTint does not change
                // other renderers that share the material.
                Renderer.material = Instantiate(Renderer.material);
            }
        }

        private void Update()
        {
            UpdateOrbit();
            // UpdateTransform reads CurrentScaleFactor before UpdateMaterial recomputes it, so the
            // scale applied lags one frame behind.
            UpdateTransform();
            UpdateBounds();
            UpdateMaterial();
        }
        
        private void UpdateOrbit()
        {
            if (!IsParentSceneActive) { return; }
            // While the clock rate is zero, the direction and progress values keep their last
            // values.
            if (MathUtils.IsZero(ParentScene.Clock.Rate)) { return; }
            
            // Compute the direction to the body in the 2D plane of the x and y axis.
            var radians = Mathf.Lerp(0, 2 * Mathf.PI, ParentScene.Clock.Progress) + RadiansOffsetAt0; 
            // Mathf.Lerp clamps Progress to [0,1], giving one full turn plus RadiansOffsetAt0;
            // e.g. Progress 0.25 with offset 0 gives π/2 and direction (0, 1, 0), straight
            // overhead. Cos and sin already form a unit vector.
            var cos = Mathf.Cos(radians); // Cos(t) sets x direction
            var sin = Mathf.Sin(radians); // Sin(t) sets y direction
            DirectionToBody = new Vector3(cos, sin, 0);
            DirectionToBody.Normalize();
            
            // Compute y direction remapped to the interval [0,1]
            SkyProgress01 = Mathf.Clamp01((DirectionToBody.y + 1) / 2);
            // VisibleProgress01 stays 0 the whole time the body is below the horizon and rises to
            // 1 at zenith; e.g. y = 0.5 gives SkyProgress01 0.75 and VisibleProgress01 0.5, and y
            // = -0.5 gives 0.25 and 0.
            VisibleProgress01 = Mathf.Clamp01(SkyProgress01 - 0.5f) * 2;
        }

        private void UpdateTransform()
        {
            // The distance is measured from the world origin, not from the camera.
            transform.position = DirectionToBody * ProxyDistanceFromWorld;
            var factor = GetScaleFactor();
            transform.localScale = new Vector3(factor, factor, factor);
        }

        private void UpdateBounds()
        {
            if (Renderer == null) { return; }
            if (SceneCamera == null) { return; }
            
            var bounds = Renderer.bounds;
            // The bounds move to a point along the camera's forward at half of (far − near), with
            // extents of 1, whatever the body's real position; e.g. near 0.3 and far 1000 put the
            // centre 499.85 units ahead.
            bounds.center = SceneCamera.transform.position + SceneCamera.transform.forward * (SceneCamera.farClipPlane - SceneCamera.nearClipPlane) / 2;
            bounds.extents = new Vector3(1,1,1);
            Renderer.bounds = bounds;
        }

        private void UpdateMaterial()
        {
            var interpolatedFactor = GetInterpolation(LightInterpolation);
            var interpolatedScaleFactor = GetInterpolation(ScaleInterpolation);
            
            // Weather replaces only colours and intensity; scale is blended below in both cases.
            var overrideState = UpdateConditionsFromLocalWeather(interpolatedFactor);
            if (!overrideState)
            {
                CurrentSurfaceColor = Color.Lerp(HorizonSurfaceColor, ZenithSurfaceColor, interpolatedFactor);
                CurrentLightColor = Color.Lerp(HorizonLightColor, ZenithLightColor, interpolatedFactor);
                CurrentIntensity = Mathf.Lerp(HorizonIntensity, ZenithIntensity, interpolatedFactor);
            }
            CurrentScaleFactor = Mathf.Lerp(HorizonScaleFactor, ZenithScaleFactor, interpolatedScaleFactor); 
            // Renderer is null-checked here, as in UpdateBounds.
            if (Renderer != null) { Renderer.material.SetColor("_EmissionTint", CurrentSurfaceColor); }
        }

        private bool UpdateConditionsFromLocalWeather(float lightInterpolatedFactor)
        {
            // Returning false leaves the current values alone so UpdateMaterial falls back to the
            // body's own settings; a body type other than Sun or Moon also returns false.
            if (!ParentScene.Environment.Weather.Ready) { return false; }
            var weather = ParentScene.Environment.Weather.Local;
            if (BodyType == HeavenlyBodyType.Sun)
            {
                // Weather colours follow VisibleProgress01, so they stay at the gradient's left
                // end all night, while intensity uses the same curve-shaped factor as the
                // non-weather path.
                CurrentSurfaceColor = weather.Light.SunSurfaceColor.Evaluate(VisibleProgress01);
                CurrentLightColor = weather.Light.SunLightColor.Evaluate(VisibleProgress01);
                CurrentIntensity = Mathf.Lerp(weather.Light.SunLightHorizonIntensity, weather.Light.SunLightZenithIntensity, lightInterpolatedFactor);
            }
            else if (BodyType == HeavenlyBodyType.Moon)
            {
                CurrentSurfaceColor = weather.Light.MoonSurfaceColor.Evaluate(VisibleProgress01);
                CurrentLightColor = weather.Light.MoonLightColor.Evaluate(VisibleProgress01);
                CurrentIntensity = Mathf.Lerp(weather.Light.MoonLightHorizonIntensity, weather.Light.MoonLightZenithIntensity, lightInterpolatedFactor);
            }
            else { return false; }
            return true;
        }

        public Color GetSurfaceColor() => CurrentSurfaceColor;
        public Color GetLightColor() => CurrentLightColor;
        public float GetLightIntensity() => CurrentIntensity;
        public float GetScaleFactor() => CurrentScaleFactor;

        /// <summary>
        /// E.g. y = -0.4 clamps to 0 and returns the curve's value at 0.
        /// </summary>
        private float GetInterpolation(AnimationCurve curve) => curve.Evaluate(Mathf.Clamp01(DirectionToBody.y));
    }
}
