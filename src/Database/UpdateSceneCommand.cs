/*
 * Writes one scene's clock and wind values to its scene row with a single formatted SQL UPDATE,
 * matched on scene_tid.
 */
namespace IXNOREN.Database
{
    public sealed class UpdateSceneCommand : DatabaseCommandBase
    {
        public override DatabaseCommandType CommandType => DatabaseCommandType.Update;

        public override bool StoreResults => false;
        public override bool RunsOwnCommand => false;

        /// <summary>
        /// Placeholders 0 to 5 are the clock and wind values and 6 is the scene tid, so the format
        /// arguments must follow this order, not the constructor's, which takes the tid first.
        /// </summary>
        private const string CommandSql = @"
            UPDATE scene
            SET
                clock_elapsed = {0},
                clock_rate = {1},
                wind_direction_x = {2},
                wind_direction_z = {3}, 
                wind_speed = {4},
                wind_strength = {5}
            WHERE scene_tid = {6};";

        private float ClockElapsed { get; }
        private float ClockRate { get; }
        private float WindDirX { get; }
        private float WindDirZ { get; }
        private float WindSpeed { get; }
        private float WindStrength { get; }
        /// <summary>
        /// An integer, written unquoted into the WHERE clause.
        /// </summary>
        private int SceneTid { get; }

        /// <summary>
        /// Stores the values as given, without checks; they are read only when CreateQuery formats
        /// them.
        /// </summary>
        public UpdateSceneCommand(int sceneTid, float clockElapsed, float clockRate, float windDirX, float windDirZ,
            float windSpeed, float windStrength)
        {
            SceneTid = sceneTid;
            ClockElapsed = clockElapsed;
            ClockRate = clockRate;
            WindDirX = windDirX;
            WindDirZ = windDirZ;
            WindSpeed = windSpeed;
            WindStrength = windStrength;
        }

        public override string CreateQuery()
        {
            // Floats are inserted with invariant culture formatting so the SQL always uses a decimal
            // point, whatever the machine's culture.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, CommandSql, ClockElapsed, ClockRate, WindDirX, WindDirZ, WindSpeed, WindStrength, SceneTid);
        }
    }
}
