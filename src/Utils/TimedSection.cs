/*
 * Times a span from construction until the first Stop or Dispose, so it suits a using block, then
 * files the ticks with TimingProfiler. Construction raises the profiler's shared depth and Stop
 * lowers it, so nested sections should end in reverse order.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace IXNOREN.Utils {

    public class TimedSection : IDisposable
    {
        private Stopwatch stopwatch = Stopwatch.StartNew ();

        public string SectionName 
        { 
            get;

            private set; 
        }

        public int Depth { 
            get;
            
            private set; 
        }

        bool stopped = false;

        public TimedSection (string name) {
            Depth = TimingProfiler.PushDepth ();
            SectionName = name;
        }

        public TimedSection ([CallerFilePath] string file = default, [CallerMemberName] string method = default, [CallerLineNumber] int line = -1) {
            Depth = TimingProfiler.PushDepth ();
            // Produces names like Method @ file:line from the call site.
            SectionName = $"{method} @ {StringUtils.ExtractFilename (file)}:{line}";
        }

        public void Stop () {

            // A second call neither records again nor lowers the depth.
            if (stopped)
                return;

            stopwatch.Stop ();
            TimingProfiler.AddRecord (SectionName, stopwatch.ElapsedTicks, Depth);
            TimingProfiler.PopDepth ();
            stopped = true;
        }

        public void Dispose () {
            Stop ();
        }
    }
}
