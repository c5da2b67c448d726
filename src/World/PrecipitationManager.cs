/*
 * Keeps one rain particle effect, created lazily from RainPrefab, and on each Update sets whether
 * it shows, how many particles it emits and how it tilts with the wind around the player. The
 * owner must call Update with the wind controller and the active weather profile; the instance is
 * parented to the scene's weather object.
 */
using System;
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.World
{
    public sealed class PrecipitationManager
    {
        public const float ParticleDistance = 125;
        public int RainMaxEmission = 600;
        public GameObject RainPrefab;
        
        private GameObject RainInstance;
        private ParticleSystem RainInstanceParticles; 
        private ParticleSystem.EmissionModule CurrentRainEmission;

        private bool Prepare(WindController wind)
        {
            // The instance is created once and reused on later calls; the method returns false
            // while RainPrefab is unset.
            if (RainInstance != null) { return true; }
            if (RainPrefab == null) { return false; }

            RainInstance = GameObject.Instantiate(RainPrefab, wind.ParentScene.Environment.Weather.transform);
            RainInstance.SetActive(false);
            RainInstanceParticles = RainInstance.GetComponentInChildren<ParticleSystem>();
            CurrentRainEmission = RainInstanceParticles.emission;
            return true;
        }
        
        public void Update(WindController wind, WeatherProfile weather)
        {
            if (!Prepare(wind)) { return; }
            UpdateRain(wind, weather);
        }

        private void UpdateRain(WindController wind, WeatherProfile weather)
        {
            var raining = weather.Precipitation.RainIntensity;
            // Emission is truncated to an integer: with the default 600, intensity 0.25 gives 150,
            // and anything below 1/600 gives 0 and hides the effect.
            var emission = (int)(RainMaxEmission * raining);
            var active = emission > 0;
            RainInstance.SetActive(active);
            if (!active) { return; }

            // The rate is rewritten only when its integer value changes, so steady rain does not
            // reassign it every frame.
            if ((int)CurrentRainEmission.rateOverTime.constant != emission)
            {
                CurrentRainEmission.rateOverTime = new ParticleSystem.MinMaxCurve(emission);
            }
            
            // Vector3.Lerp clamps its factor, so Speed × RainMaxAngle of 1 or more points rain
            // fully along the wind; e.g. speed 1 with 0.5 gives a halfway tilt.
            var direction = Vector3.Lerp(Vector3.down, wind.LocalWindDirection.xny(), weather.Wind.Speed * weather.Precipitation.RainMaxAngle);
            RainInstance.transform.right = Vector3.right;
            RainInstance.transform.up = Vector3.up;
            RainInstance.transform.forward = direction;
            direction.y = direction.y * 0.75f;
            // The emitter sits ParticleDistance back along the rain direction from the player,
            // with the vertical part scaled by 0.75.
            RainInstance.transform.position = GameManager.Instance.PlayerData.PlayerGo.transform.position + -direction * ParticleDistance;
        }
        
    }
}
