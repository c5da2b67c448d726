/*
 * Spawns a splash ring effect, drives its shader fade with a start time and duration, and removes
 * or restarts it once the duration elapses. Create instantiates the prefab through the game's
 * effect lookup. Start then pushes the timing to the material and snaps the ring to the nearest
 * water body's height.
 */
namespace IXNOREN.General.Rendering
{
    using UnityEngine;
    using IXNOREN.Utils;

    public sealed class WaterSplashRing : IXNORENBehaviour
    {
        public MeshRenderer SplashRingRenderer;
        public float Duration;
        public float StartTime;
        public bool Loop;

        public static WaterSplashRing Create(Vector3 positionWS, float duration = 1f, float scale = 1f)
        {
            var newPrefab = GameManager.Instance.EffectLookup.InstantiateEffectPrefab(EffectPrefabType.FootstepSplashRing);
            var newWaterSplashRingScript = newPrefab.GetComponent<WaterSplashRing>();

            newPrefab.transform.localScale = new Vector3(scale, scale, scale);

            newPrefab.transform.position = positionWS;
            newWaterSplashRingScript.Duration = duration;
            newWaterSplashRingScript.StartTime = Time.time;

            return newWaterSplashRingScript;
        }

        private void Start()
        {
            // A StartTime of about zero means the ring was not made through Create, so timing
            // starts now.
            if(MathUtils.IsZero(this.StartTime, epsilon: 0.0001f)) this.StartTime = Time.time;

            this.SplashRingRenderer.material.SetFloat("_FadeDuration", this.Duration);
            this.SplashRingRenderer.material.SetFloat("_StartTime", this.StartTime);

            var waterBody = this.Scene?.WaterManager.GetClosestWaterBody(this.transform.position);
            if (waterBody != null)
            {
                // Normalize Y across Water Bodies
                this.transform.position = new Vector3(this.transform.position.x, waterBody.transform.position.y, this.transform.position.z);

                waterBody.SyncMaterialWithWaterBody(this.SplashRingRenderer.material);
            }
        }

        private void Update()
        {
            // With StartTime 10 and Duration 1, the ring is restarted or destroyed once Time.time
            // passes 11.
            if (Time.time - this.StartTime > this.Duration)
            {
                if(this.Loop)
                {
                    // Looping resets the clock on both the script and the shader so the fade plays
                    // again.
                    this.StartTime = Time.time;
                    this.SplashRingRenderer.material.SetFloat("_StartTime", this.StartTime);

                } else Destroy(this.gameObject);
            }
        }
    }
}
