/*
 * Holds one scene row, with column-named properties for SqlTable deserialisation: a clock and wind
 * settings.
 */
using IXNOREN.Utils;

namespace IXNOREN.Database.Models
{
    public sealed class Scene
    {
        public int scene_tid { get; set; }
        public string scene_id { get; set; }
        public int clock_elapsed { get; set; }
        public float clock_rate { get; set; }
        public float wind_direction_x { get; set; }
        public float wind_direction_z { get; set; }
        public float wind_speed { get; set; }
        public float wind_strength { get; set; }
    }
}
