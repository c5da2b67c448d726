/*
 * Holds shared Unity profiler markers as static readonly fields, one per named region, covering
 * the delayed action queue tick and the save manager's update, header, scene, serialize and write
 * steps.
 */
using Unity.Profiling;

namespace IXNOREN.Utils
{
    public static class ProfilerTags
    {
        /// <summary>
        /// A marker records time only between its Begin and End calls, or inside an Auto scope.
        /// </summary>
        public static readonly ProfilerMarker DelayedActionQueueTick = new ProfilerMarker("DelayedActionQueue.Tick");
        public static readonly ProfilerMarker SaveManagerUpdate = new ProfilerMarker("SaveManager.Update");
        public static readonly ProfilerMarker SaveManagerSaveHeader = new ProfilerMarker("SaveManager.SaveHeader");
        public static readonly ProfilerMarker SaveManagerSaveScene = new ProfilerMarker("SaveManager.SaveScene");
        public static readonly ProfilerMarker SaveManagerSaveFileSerialize = new ProfilerMarker("SaveManager.SaveFile.Serialize");
        public static readonly ProfilerMarker SaveManagerSaveFileWrite = new ProfilerMarker("SaveManager.SaveFile.Write");
    }
}
