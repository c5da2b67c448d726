/*
 * Looping 3D ambient source for a region; its loudness and position follow an influence and a
 * direction set by the ambient controller. Each call to SetInfluenceAndOffset starts a half-second
 * blend from the current values to the new targets. Every frame, the blended influence drives the
 * base class playback, and the source is placed along the blended offset from the player.
 */
using UnityEngine;

namespace IXNOREN.Audio
{
    public sealed class RegionalAmbientAudioSource : AmbientAudioSource
    {
        private float Influence
        {
            get;
            set;
        }

        private float PreviousInfluence
        {
            get;
            set;
        }

        private float TargetInfluence
        {
            get;
            set;
        }

        private float InfluenceSetAt
        {
            get;
            set;
        }

        private Vector3 Offset
        {
            get;
            set;
        }

        private Vector3 PreviousOffset
        {
            get;
            set;
        }

        private Vector3 TargetOffset
        {
            get;
            set;
        }

        /// <summary>
        /// This is a rate per second, so a full blend takes 1 / 2 = 0.5 seconds.
        /// </summary>
        private const float InfluenceTransition = 2f;

        private bool IsTransitioning;

        private void Update()
        {
            UpdateInfluenceTransition();
            UpdateAudioPlayback(Influence);
            // The offset is scaled by five, so a direction of length 1 places the sound five units
            // from the player, and a zero offset places it on the player.
            transform.position = Systems.PlayerData.Player.transform.position + Offset * 5f;
        }

        private void UpdateInfluenceTransition()
        {
            if (!IsTransitioning)
            {
                return;
            }

            // Example: 0.25 seconds after a retarget from 0 to 1, t is 0.5 and the influence is
            // 0.5.
            float t = Mathf.Clamp01((Time.time - InfluenceSetAt) * InfluenceTransition);
            Influence = Mathf.Lerp(PreviousInfluence, TargetInfluence, t);
            Offset = Vector3.Lerp(PreviousOffset, TargetOffset, t);
            if (t >= 1f)
            {
                IsTransitioning = false;
            }
        }

        public void SetInfluenceAndOffset(float influence, Vector3 influenceDir)
        {
            // Blending restarts from the current values, so a retarget in the middle of a fade
            // continues smoothly instead of jumping.
            PreviousInfluence = Influence;
            TargetInfluence = influence;
            PreviousOffset = Offset;
            TargetOffset = influenceDir;
            InfluenceSetAt = Time.time;
            IsTransitioning = true;
        }

        public static RegionalAmbientAudioSource Play(string audioResource, Transform parent)
        {
            GameObject go = new GameObject($"Ambient Audio - {audioResource}");
            go.transform.parent = parent;
            RegionalAmbientAudioSource ambient = go.AddComponent<RegionalAmbientAudioSource>();
            ambient.AudioResource = audioResource;
            ambient.Audio = go.AddComponent<AudioSource>();
            // Looping makes the base Start prime and pause the clip, so it stays silent until the
            // influence rises above zero.
            ambient.Audio.loop = true;
            ambient.Audio.spatialBlend = 1f; // Full 3D audio
            ambient.Audio.minDistance = 10f; // [Default = 1]
            ambient.Audio.maxDistance = 50f; // [Default = 500]
            return ambient;
        }
    }
}
