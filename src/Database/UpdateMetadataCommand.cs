using System;
using System.Globalization;


namespace IXNOREN.Database
{
    public sealed class UpdateMetadataCommand : DatabaseCommandBase
    {
        public override DatabaseCommandType CommandType => DatabaseCommandType.Update;

        public override bool StoreResults => false;
        public override bool RunsOwnCommand => false;

        /// <summary>
        /// time_played is incremented in SQL, so each call adds only the time since the previous
        /// save rather than a total.
        /// </summary>
        private const string CommandSql = "UPDATE metadata SET last_save_datetime = '{0}', time_played = time_played + {1};";
        private float ElapsedTimePlayed { get; }

        public UpdateMetadataCommand(float elapsedTimePlayed)
        {
            ElapsedTimePlayed = elapsedTimePlayed;
        }

        public override string CreateQuery()
        {
            // The date keeps the current culture, as InsertMetadataCommand writes it; the float
            // uses the invariant culture, so the SQL keeps a decimal point.
            return string.Format(CommandSql, DateTime.Now, ElapsedTimePlayed.ToString(CultureInfo.InvariantCulture));
        }

    }
}
