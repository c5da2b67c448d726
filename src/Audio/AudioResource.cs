/*
 * Component on an audio prefab that holds its id, set, main clip and volume cap, plus up to three
 * alternate clips with weights used for random selection.
 */
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.Audio
{
    public sealed class AudioResource : IXNORENBehaviour
    {
        public string Id;
        public AudioSet Set;
        public AudioClip Audio;
        public float MaxVolume = 1f;
        public AudioClip AudioAlt1;
        public float AudioWeight0 = 1f;
        public float AudioWeight1;
        public AudioClip AudioAlt2;
        public float AudioWeight2;
        public AudioClip AudioAlt3;
        public float AudioWeight3;

        public AudioClip SelectRandomClip()
        {
            float totalWeight = AudioWeight0 + AudioWeight1 + AudioWeight2 + AudioWeight3;
            float p = Systems.Random.NextFloat() * totalWeight;
            float s0 = AudioWeight0;
            float s1 = s0 + AudioWeight1;
            float s2 = s1 + AudioWeight2;
            float s3 = s2 + AudioWeight3;
            // Weights form consecutive ranges. Example: weights 1, 1, 2, 0 give a total of 4, so p
            // up to 1 picks Audio, up to 2 picks AudioAlt1, and up to 4 picks AudioAlt2; a missing
            // alternate falls back to Audio.
            return p <= s0 ? Audio : p <= s1 ? AudioAlt1 ?? Audio : p <= s2 ? AudioAlt2 ?? Audio : p <= s3 ? AudioAlt3 ?? Audio : Audio;
        }
    }
}
