using IXNOREN.General.Rendering;
using IXNOREN.Utils;
using UnityEngine;
using IXNOREN.Animation;

namespace IXNOREN.Entities
{
    /// <summary>
    /// Produces objects to be processed by the water trail pass.
    /// </summary>
    public class BodyWaterTrail : WaterTrail { }

    /// <summary>
    /// Produces objects to be processed by the water trail pass.
    /// </summary>
    public class FootstepWaterTrail : WaterTrail { }

    /// <summary>
    /// Produces WaterTrail objects in the water around the character.
    /// </summary>
    public sealed class CharacterWaterTrail : EntityBehaviour
    {
        /// <summary>
        /// The trail settings below are used when spawning ripple effects; the mesh is not read in
        /// this class.
        /// </summary>
        public Mesh TrailParticleMesh;
        
        public float BodyTrailMinScale = 1f;
        public float BodyTrailMaxScale = 1f;
        public float BodyTrailMinLifeTime = 0.75f;
        public float BodyTrailMaxLifeTime = 1.25f;
        /// <summary>
        /// Base spawn interval, scaled by the movement factor in Update.
        /// </summary>
        private float BodyTrailRate = 0.5f;
        public Texture2D BodyTrailTexture;
        private float BodyTrailLastTime;

        public float FootstepTrailMinScale = 1f;
        public float FootstepTrailMaxScale = 1f;
        public float FootstepTrailMinLifeTime = 0.75f;
        public float FootstepTrailMaxLifeTime = 1.25f;
        public Texture2D FootstepTrailTexture;

        /// <summary>
        /// Subscribes here; OnDestroy unsubscribes.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            Systems.Entities.Events.CharacterFootstepEvent += OnCharacterFootstep;
        }

        private void OnDestroy()
        {
            Systems.Entities.Events.CharacterFootstepEvent -= OnCharacterFootstep;
        }

        private void OnCharacterFootstep(System.Guid entityId, Vector3 positionWS, SurfaceMaterial surface, bool isUnderwater)
        {
            // Footsteps from other entities, and steps not under water, make no ripple.
            if (entityId != EntityGuid || !isUnderwater)
            {
                return;
            }

            // Instantiate a footstep splash particle (sine wave effect)
            GameObject ring = Systems.EffectLookup.InstantiateEffectPrefab(EffectPrefabType.FootstepSplashRing, null);
            WaterSplashRing ripple = ring.GetComponent<WaterSplashRing>();

            // Randomize its scale / duration
            float duration = Mathf.Lerp(FootstepTrailMinLifeTime, FootstepTrailMaxLifeTime, Systems.Random.NextFloat());
            float scale = Mathf.Lerp(FootstepTrailMinScale, FootstepTrailMaxScale, Systems.Random.NextFloat());

            ring.transform.position = positionWS;
            ring.transform.localScale = new Vector3(scale, 1f, scale);
            ripple.Duration = duration;
            ripple.StartTime = Time.time;

            // Spin it somewhere about 360 degrees
            ring.transform.Rotate(Vector3.up, Systems.Random.NextInclusiveRange(0f, 360f), Space.Self);
        }

        /// <summary>
        /// Example: the 0.5 s base gives a ripple every 0.5 s while idle, every 0.25 s while moving
        /// and every 0.125 s while sprinting.
        /// </summary>
        private void Update()
        {
            // As the character moves through the water, drop water trail particles in a grid pattern.
            if (Character.Context.IsSubmerged)
            {
                // No body ripples while submerged in a vehicle.
                if (Character.Context.IsInVehicle)
                {
                    return;
                }

                // Can't spawn until wait time has elapsed
                float currentTime = Time.time;
                float elapsed = currentTime - BodyTrailLastTime;

                // Trail rate is purely time based for now?
                float trailRate = 1f;
                if (Character.Context.IsSprinting)
                {
                    trailRate = 0.25f;
                }
                else if (Character.Context.IsMoving)
                {
                    trailRate = 0.5f;
                }

                // The interval starts from the last spawn; BodyTrailLastTime starts at zero, so
                // the first ripple comes at once.
                if (elapsed > (BodyTrailRate * trailRate))
                {
                    BodyTrailLastTime = currentTime;

                    // Instantiate a swimming splash particle (sine wave effect)
                    GameObject swimRing = Systems.EffectLookup.InstantiateEffectPrefab(EffectPrefabType.SwimmingSplashRIng, null);
                    WaterSplashRing ripple = swimRing.GetComponent<WaterSplashRing>();

                    // Randomize its scale / duration
                    float duration = Mathf.Lerp(BodyTrailMinLifeTime, BodyTrailMaxLifeTime, Systems.Random.NextFloat());
                    float scale = Mathf.Lerp(BodyTrailMinScale, BodyTrailMaxScale, Systems.Random.NextFloat());

                    // Body ripples spawn at this object's position, whereas footstep ripples use
                    // the reported foot position.
                    swimRing.transform.position = transform.position;
                    swimRing.transform.localScale = new Vector3(scale, 1f, scale);
                    ripple.Duration = duration;
                    ripple.StartTime = Time.time;

                    // Spin it somewhere about 360 degrees
                    swimRing.transform.Rotate(Vector3.up, Systems.Random.NextInclusiveRange(0f, 360f), Space.Self);
                }
            }
        }
    }
}
