// Stand-in for UnityEngine's Random: the shared, seedable random number generator (xorshift128).
using System;

namespace UnityEngine
{
    /// <summary>
    /// One generator for the whole program. InitState seeds it, state saves and restores it; until seeded it starts
    /// from the clock.
    /// </summary>
    public static class Random
    {
        /// <summary>
        /// The generator's full state, to store and restore a sequence.
        /// </summary>
        [Serializable]
        public struct State
        {
            private uint S0;
            private uint S1;
            private uint S2;
            private uint S3;

            internal State(uint s0, uint s1, uint s2, uint s3)
            {
                S0 = s0;
                S1 = s1;
                S2 = s2;
                S3 = s3;
            }

            internal uint Next()
            {
                // xorshift128 (Marsaglia).
                uint t = S0 ^ (S0 << 11);
                S0 = S1;
                S1 = S2;
                S2 = S3;
                S3 = S3 ^ (S3 >> 19) ^ t ^ (t >> 8);
                return S3;
            }
        }

        private static readonly object Lock = new object();
        private static State Current = Seeded(Environment.TickCount);

        public static State state
        {
            get
            {
                lock (Lock)
                {
                    return Current;
                }
            }
            set
            {
                lock (Lock)
                {
                    Current = value;
                }
            }
        }

        /// <summary>Starts the sequence anew from seed: the same seed gives the same numbers.</summary>
        public static void InitState(int seed)
        {
            lock (Lock)
            {
                Current = Seeded(seed);
            }
        }

        /// <summary>A float in 0..1, both ends included.</summary>
        public static float value => NextUInt() / (float)uint.MaxValue;

        /// <summary>A float in minInclusive..maxInclusive.</summary>
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        /// <summary>An int in minInclusive..maxExclusive-1; minInclusive when the range is empty.</summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive <= minInclusive)
            {
                return minInclusive;
            }
            ulong span = (ulong)((long)maxExclusive - minInclusive);
            return (int)(minInclusive + (long)(NextUInt() % span));
        }

        private static uint NextUInt()
        {
            lock (Lock)
            {
                return Current.Next();
            }
        }

        /// <summary>Spreads a 32-bit seed over the four state words (splitmix32 steps), never all zero.</summary>
        private static State Seeded(int seed)
        {
            uint x = (uint)seed;
            uint s0 = Mix(ref x);
            uint s1 = Mix(ref x);
            uint s2 = Mix(ref x);
            uint s3 = Mix(ref x);
            if ((s0 | s1 | s2 | s3) == 0)
            {
                s3 = 1;
            }
            return new State(s0, s1, s2, s3);
        }

        private static uint Mix(ref uint x)
        {
            x += 0x9E3779B9u;
            uint z = x;
            z = (z ^ (z >> 16)) * 0x85EBCA6Bu;
            z = (z ^ (z >> 13)) * 0xC2B2AE35u;
            return z ^ (z >> 16);
        }
    }
}
