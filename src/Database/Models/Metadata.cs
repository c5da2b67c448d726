using System;

namespace IXNOREN.Database.Models
{
    /// <summary>
    /// Database model for metadata
    /// </summary>
    public sealed class Metadata
    {
        /// <summary>
        /// Filled by Convert.ChangeType from the stored text, so the column must hold a parseable
        /// date.
        /// </summary>
        public DateTime first_save_datetime { get; set; }
        public DateTime last_save_datetime { get; set; }
        public float time_played { get; set; }
    }
}
