// Stand-in for Unity.Profiling's ProfilerMarker: a named marker with an Auto() scope; no profiler
// is attached, so marking records nothing.
using System;

namespace Unity.Profiling
{
    /// <summary>
    /// Marks a named section of code; with no profiler attached, the Auto scope records nothing.
    /// </summary>
    public readonly struct ProfilerMarker
    {
        public ProfilerMarker(string name)
        {
        }

        /// <summary>
        /// A scope that would span one marked section until disposed.
        /// </summary>
        public AutoScope Auto()
        {
            return new AutoScope();
        }

        /// <summary>
        /// Ends its marker's section when disposed; nothing to end here.
        /// </summary>
        public readonly struct AutoScope : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }
}
