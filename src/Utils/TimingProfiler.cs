/*
 * Gathers raw tick timings from TimedSection and folds them into per-section summaries in
 * milliseconds. Records are appended and read under one lock, while nesting depth is a single
 * counter raised and lowered atomically. BuildTimingsDictionary groups records by name, converts
 * ticks with the stopwatch frequency and adds a total entry; WriteToDisk serializes that result as
 * indented JSON through Logger.
 */
using System.Collections.Generic;
using System.Threading;
using Newtonsoft.Json;

namespace IXNOREN.Utils {
    public static class TimingProfiler
    {
        struct TimedRecord
        {
            public string Section { get; set; }
            public long ElapsedTicks { get; set; }
            public int Depth { get; set; }
        }

        public class RecordSummary 
        {
            public string Name { get; set; }
            public int Depth { get; set; }
            public int Invocations { get; set; }
            public long ElapsedMs { get; set; }
            public double MsPerInvocation { get; set; }
            public double Percentage { get; set; }
        }

        static int InstanceId = 0;
        public static int Next { get => Interlocked.Increment (ref InstanceId); }

        static List<TimedRecord> Records = new List<TimedRecord> (1024);
        static object RecordsMutex = new object ();

        static int Depth = 0;

        /// <summary>
        /// One depth shared by every thread; the returned value is the depth the new section
        /// records, 1 at top level.
        /// </summary>
        public static int PushDepth () {
            return Interlocked.Increment (ref Depth);
        }

        public static int PopDepth () {
            return Interlocked.Decrement (ref Depth);
        }

        internal static void AddRecord (string section, long elapsed, int depth) {
            var newRecord = new TimedRecord { Section = section, ElapsedTicks = elapsed, Depth = depth };
            lock (RecordsMutex) {
                Records.Add (newRecord);
            }
        }

        public static Dictionary<string, RecordSummary> BuildTimingsDictionary (bool clearRecords = true) {
            var summaries = new Dictionary<string, RecordSummary>();
            System.Int64 total = 0;
            lock (RecordsMutex) {
                foreach (var record in Records) {
                    string name = record.Section;
                    total += record.ElapsedTicks;
                    // The first record of a name fixes its Depth; later ones only add an
                    // invocation and their ticks.
                    if (!summaries.ContainsKey (name)) {
                        summaries[name] = new RecordSummary {
                            Name = name,
                            Invocations = 1,
                            ElapsedMs = record.ElapsedTicks,
                            Depth = record.Depth
                        };
                    } else {
                        var summary = summaries[name];
                        summary.Invocations += 1;
                        summary.ElapsedMs += record.ElapsedTicks;
                        summaries[name] = summary;
                    }
                }
                // Clearing under the same lock means a record added meanwhile lands in the next
                // build rather than being lost.
                if (clearRecords) {
                    Records.Clear ();
                }
            }

            // Ticks to whole milliseconds: at 10,000,000 ticks per second, 25,000,000 ticks become
            // 2,500.
            total = (long)(total * 1000.0 / System.Diagnostics.Stopwatch.Frequency);

            //Format the RecordSummary timing values into milliseconds and append it to the summaries.
            foreach (var summaryPair in summaries) {
                // ElapsedMs held ticks until here. Percentage is a fraction of the total, not 0 to
                // 100; nested time also counts in parents, so fractions can sum past 1, and a zero
                // total gives NaN.
                summaryPair.Value.ElapsedMs = (long)(summaryPair.Value.ElapsedMs * 1000.0 / System.Diagnostics.Stopwatch.Frequency);
                summaryPair.Value.MsPerInvocation = summaryPair.Value.ElapsedMs / (double)summaryPair.Value.Invocations;
                summaryPair.Value.Percentage = summaryPair.Value.ElapsedMs / (double)total;
            }

            // Fixed key with display name Total Timing and zero invocations; a section using the
            // same key would be overwritten.
            summaries["INTERNAL TOTAL TIMING"] = new RecordSummary {
                Name = "Total Timing",
                Depth = 0,
                Invocations = 0,
                ElapsedMs = total,
                Percentage = 1.0
            };

            return summaries;
        }

        public static void Clear () {
            lock (RecordsMutex) {
                Records.Clear ();
            }
        }

        /// <summary>
        /// Builds the summaries, clearing records by default, and hands them to Logger.WriteToFile
        /// under name plus .json.
        /// </summary>
        public static void WriteToDisk (string name, bool clearRecords = true) {


            Dictionary<string, RecordSummary> profilerInformation = BuildTimingsDictionary (clearRecords);

            // Write the summaries to the log file
            Logger.WriteToFile (name + ".json", Newtonsoft.Json.JsonConvert.SerializeObject (profilerInformation, Formatting.Indented), true);
        }
    }

}
