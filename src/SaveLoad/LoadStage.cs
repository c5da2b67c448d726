/*
 * Holds a load stage with start and end stamps, and Elapsed returns end minus start.
 */
namespace IXNOREN.SaveLoad
{
    public sealed class LoadStage
    {
        public LoadStageType Stage;

        public long StageStartTime;

        public long StageEndTime;

        public long Elapsed()
        {
            return StageEndTime - StageStartTime;
        }
    }
}
