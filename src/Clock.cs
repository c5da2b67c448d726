/*
 * Keeps a game-time counter in minutes that advances by frame time multiplied by Rate while the
 * parent scene is active. Day, hour, minute and the fraction of the current day are derived from
 * that counter. Each frame, Update ticks the counter and then publishes real time, elapsed
 * minutes, day progress and a sun-up flag as one global shader vector. The first active tick seeds
 * the counter from the serialized StartTime, unless a Set overload has already fixed it.
 */
using System;
using Sirenix.Serialization;
using Unity.Profiling;
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN
{
    public sealed class Clock : IXNORENSceneBehaviour
    {
        public const float MinutesPerHour = 60f;
        public const float HoursPerDay = 24f;
        public const float MinutesPerDay = MinutesPerHour * HoursPerDay;

        [OdinSerialize]
        private int StartTime;

        private bool InitialTimeSet;

        public float Progress { get; private set; }
        public int Minute { get; private set; }
        public int Hour { get; private set; }
        public int Day { get; private set; }

        public float TotalElapsed { get; private set; }
        public float TotalElapsedHours { get; private set; }

        /// <summary>
        /// Game minutes per real second: at 2.4, a 1440-minute day takes 600 real seconds.
        /// </summary>
        public float Rate = 2.4f;

        private void Update()
        {
            Tick(Time.deltaTime);
            // The components are x = Time.time, y = elapsed game minutes, z = day fraction in
            // 0..1, and w = 1 while the sun is above the horizon.
            var globalIxnorenTime = new Vector4(Time.time, TotalElapsed, Progress, IsSunUp() ? 1f : 0f);
            Shader.SetGlobalVector(General.Rendering.ShaderIds.IXNORENTime, globalIxnorenTime);
        }

        private bool IsSunUp()
        {
            var sun = GameManager.Instance.Scenes?.Main?.Scene?.Environment?.Sky?.Sun;
            if (sun == null)
            {
                // When no sun can be reached through the scene chain, the clock reports daytime,
                // so shaders get 1.
                return true;
            }
            return sun.IsAboveHorizon();
        }

        public void Tick(float delta)
        {
            if (!IsParentSceneActive)
            {
                return;
            }

            // Seeding happens once, on the first tick that runs while the scene is active; Set
            // marks it done so that StartTime cannot overwrite a time it has set.
            if (!InitialTimeSet)
            {
                InitialTimeSet = true;
                TotalElapsed = StartTime;
            }

            TotalElapsed += delta * Rate;
            TotalElapsedHours = TotalElapsed / MinutesPerHour;

            // Integer math works on the truncated total: 1530.9 minutes gives 90 minutes into the
            // day, minute 30, hour 1 (from 1.5) and day 1, with Progress about 0.063.
            var currentDayElapsed = (int)TotalElapsed % (int)MinutesPerDay;

            var minute = (int)TotalElapsed % (int)MinutesPerHour;
            var hour = currentDayElapsed / MinutesPerHour;
            var day = (int)TotalElapsed / (int)MinutesPerDay;

            Day = day;
            Hour = (int)hour;
            Minute = (int)minute;
            Progress = MathUtils.Fract(TotalElapsed / (MinutesPerDay));
        }

        public void Set(int day, int hour, int minute)
        {
            InitialTimeSet = true;
            TotalElapsed = (day * MinutesPerDay) + (hour * MinutesPerHour) + minute;
            // Tick(0) recomputes the derived fields at once, but only while the parent scene is
            // active; otherwise they catch up on the next active tick.
            Tick(0);
        }

        public void Set(float totalElapsed)
        {
            InitialTimeSet = true;
            TotalElapsed = totalElapsed;
            Tick(0);
        }
    }
}
