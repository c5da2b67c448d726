/*
 * Scene behaviour that, each frame once the scene is ready, computes the wind direction at the
 * player's position from a fixed swirl pattern and reads speed and strength from the local weather
 * profile. It pushes these values to global shader properties. It also places a wind-trail
 * particle effect above the player, aimed along the wind and tinted by time of day. Start must
 * have created the trail instance before Update uses it.
 */
using System;
using UnityEngine;
using IXNOREN.Utils;
using IXNOREN.General.Rendering;

namespace IXNOREN.World
{
    public sealed class WindController : IXNORENSceneBehaviour
    {
        /* ======================================================================== */

        #region "Vfx"

        public GameObject WindTrailPrefab;
        private GameObject WindTrailInstance;
        private ParticleSystem WindTrailParticles;
        private ParticleSystem.MainModule WindTrailParticlesMainModule;
        /// <summary>
        /// Lowest world height for the trail effect, also used as extra lift above the player.
        /// </summary>
        public float MinimumWindTrailAltitude = 25f;

        #endregion "Vfx"

        /* ======================================================================== */
        /* ==================================================== Private Implementation */

        #region "Private Implementation"

        private void Start()
        {
            // The trail is instantiated once, parented to this object, and starts hidden.
            this.WindTrailInstance = GameObject.Instantiate<GameObject>(this.WindTrailPrefab);
            this.WindTrailParticles = this.WindTrailInstance.GetComponent<ParticleSystem>();
            // The cached main module still writes through to the particle system, so later
            // startColor changes take effect.
            this.WindTrailParticlesMainModule = this.WindTrailParticles.main;
            this.WindTrailInstance.transform.parent = this.transform;
            this.WindTrailInstance.SetActive(false);
        }

        public void Update()
        {
            if (!this.ParentScene.Ready)
                return;

            this.UpdateLocalProperties();
            // Locals are refreshed first so shaders and trails use this frame's values.
            this.UpdateShaderGlobals();
            this.UpdateWindTrails();
        }

        private void UpdateLocalProperties()
        {
            this.LocalWindDirection = this.GetWindDirection(GameManager.Instance.PlayerData.PlayerGo.transform.position);
            this.LocalWindSpeed = this.ParentScene.Environment.Weather.Local.Wind.Speed;
            this.LocalWindStrength = this.ParentScene.Environment.Weather.Local.Wind.Strength;
        }

        private void UpdateShaderGlobals()
        {
            // Packs direction into x and y, speed into z, and a fixed 0.1 into w.
            Shader.SetGlobalVector(ShaderIds.IXNORENWind, new Vector4(this.LocalWindDirection.x, this.LocalWindDirection.y, this.LocalWindSpeed, 0.1f));
            // Atan2 with x first measures the angle from the direction's y axis toward x, in
            // radians. For example, direction (1, 0) gives about 1.571.
            float angle = Mathf.Atan2(this.LocalWindDirection.x, this.LocalWindDirection.y);
            Shader.SetGlobalFloat(ShaderIds.WindStrength, this.LocalWindStrength);
            Shader.SetGlobalFloat(ShaderIds.WindDirection, angle);
            Shader.SetGlobalFloat(ShaderIds.WindPulse, this.LocalWindSpeed);
            Shader.SetGlobalFloat(ShaderIds.WindTurbulence, 0.1f);
        }

        public Vector2 GetWindDirection(Vector3 positionWS) => this.GetWindDirection(positionWS.x, positionWS.z);

        public Vector2 GetWindDirection(float x, float z)
        {
            // Scales world position into 0-1 and clamps it. For example, x = 8192 gives about 0.5,
            // and anything past about 16393 becomes 1.
            float normalizedPositionX = Mathf.Clamp01(x * 6.1e-05f);
            float normalizedPositionY = Mathf.Clamp01(z * 6.1e-05f);

            // Direction is the normalized difference between the point and its RotateUV result
            // about (0.5, 0.5). It therefore depends only on where the point falls in the
            // normalized square.
            Vector2 origin = MathUtils.RotateUV(normalizedPositionX, normalizedPositionY, 0.5f, 0.5f, 0.01667f);

            return new Vector2
            (
                normalizedPositionX - origin.x,
                normalizedPositionY - origin.y
            ).normalized;
        }

        #endregion "Private Implementation"

        /* ======================================================================== */
        /* ==================================================== Public Implementation */

        public Vector2 LocalWindDirection { get; private set; }
        public float LocalWindSpeed { get; private set; }
        public float LocalWindStrength { get; private set; }

        #region "Vfx"

        private void UpdateWindTrails()
        {
            // Below speed 0.05 the trail is hidden and not moved.
            if (this.LocalWindSpeed < 0.05f)
            {
                this.WindTrailInstance.SetActive(false);
                return;
            }


            this.WindTrailInstance.SetActive(true);

            // Lifts the trail above the player by half the particle shape's height plus
            // MinimumWindTrailAltitude, and never lower than MinimumWindTrailAltitude. For
            // example, player y 10 and shape scale y 40 give 55.
            float shapeHeight = Math.Max(MinimumWindTrailAltitude, Systems.PlayerData.PlayerGo.transform.position.y + (this.WindTrailParticles.shape.scale.y * 0.5f + MinimumWindTrailAltitude));

            this.WindTrailInstance.transform.position = new Vector3
            (
                Systems.PlayerData.PlayerGo.transform.position.x,
                shapeHeight,
                Systems.PlayerData.PlayerGo.transform.position.z
            );

            // Aims the trail along the 2D wind direction, lifted into 3D by xny.
            this.WindTrailInstance.transform.forward = this.LocalWindDirection.xny();
            // Trail colour comes from the local wind gradient, evaluated at the sun's 0-1 sky
            // progress.
            this.WindTrailParticlesMainModule.startColor = this.ParentScene.Environment.Weather.Local.Wind.TrailColor.Evaluate(ParentScene.Environment.Sky.Sun.SkyProgress01);
        }

        #endregion
    }
}
