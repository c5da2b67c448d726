// Stand-in for Unity.Profiling's ProfilerMarker: a named marker with Begin/End and an Auto() scope;
// no profiler is attached, so marking records nothing.
using System;

namespace Unity.Profiling
{
    /// <summary>
    /// Marks a named section of code; with no profiler attached, Begin, End and the Auto scope
    /// record nothing.
    /// </summary>
    public readonly struct ProfilerMarker
    {
        public ProfilerMarker(string name)
        {
        }

        public void Begin()
        {
        }

        public void End()
        {
        }

        /// <summary>
        /// Begins the marker and returns a scope that ends it when disposed.
        /// </summary>
        public AutoScope Auto()
        {
            Begin();
            return new AutoScope(this);
        }

        /// <summary>
        /// Ends its marker when disposed, so a using block spans one marked section.
        /// </summary>
        public readonly struct AutoScope : IDisposable
        {
            private readonly ProfilerMarker Marker;

            internal AutoScope(ProfilerMarker marker)
            {
                Marker = marker;
            }

            public void Dispose()
            {
                Marker.End();
            }
        }
    }
}
