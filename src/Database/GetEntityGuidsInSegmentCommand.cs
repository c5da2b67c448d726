/*
 * Looks up the guids of entity instances stored in one or more world segments of a scene at a
 * given in-memory distance. One SQLite command is built once with four named parameters. The scene
 * and distance values are set a single time, then the X and Z parameters are rewritten for each
 * index pair and the query is run again through GetGuidsForSegment. The per-segment lists are then
 * joined, in the order the indices were given, into the one list that GetResults returns.
 */
using Mono.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Data.Common;
using IXNOREN.World;

namespace IXNOREN.Database
{
	public sealed class GetEntityGuidsInSegmentCommand : DatabaseCommandBase
	{
		/// <summary>
		/// The join on entity keeps only instances whose entity_tid has a matching entity row, even
		/// though no entity column is selected.
		/// </summary>
		private const string CommandSql =
			@"
            SELECT
                i.guid
            FROM entity_instance i
            INNER JOIN scene s ON s.scene_tid = i.scene_tid
            INNER JOIN entity e ON e.entity_tid = i.entity_tid
            WHERE 
                s.scene_id = @scene_id AND
                i.world_segment_distance_tid = @in_memory_distance AND
                i.segment_index_x = @segment_index_x AND 
                i.segment_index_z = @segment_index_z";

		private int InMemoryDistance;
		private List<(int, int)> SegmentIndices;
		private string SceneId;
		public override DatabaseCommandType CommandType => DatabaseCommandType.Custom;
		public override bool StoreResults => true;
		public override bool RunsOwnCommand => true;

		private List<Guid> EntityGuidResults = new List<Guid>();

		public GetEntityGuidsInSegmentCommand(
			WorldSegmentDistance distance, 
			int segmentIndexX,
			int segmentIndexZ,
			string sceneId)
		{
			SegmentIndices = new List<(int, int)>() { (segmentIndexX, segmentIndexZ) };
			SceneId = sceneId;
			// The enum is stored as its integer value because the query compares it against
			// world_segment_distance_tid.
			InMemoryDistance = (int)distance;
		}
		public GetEntityGuidsInSegmentCommand(
			WorldSegmentDistance distance,
			List<(int, int)> segmentIndices,
			string sceneId)
		{
			SegmentIndices = segmentIndices;
			SceneId = sceneId;
			InMemoryDistance = (int)distance;
		}

		public override void RunCommand(DatabaseContext context)
		{
			using SqliteCommand command = context.DbConnection.CreateCommand();
			command.CommandText = CommandSql;
			SqliteParameter sceneIdParameter = command.CreateAndAddParameter("@scene_id");
			SqliteParameter distanceParameter = command.CreateAndAddParameter("@in_memory_distance");
			SqliteParameter segmentXParameter = command.CreateAndAddParameter("@segment_index_x");
			SqliteParameter segmentZParameter = command.CreateAndAddParameter("@segment_index_z");

			// Results are gathered per segment first so the final list can be allocated once at
			// the summed size; segments returning 3 and 5 guids give a capacity of 8.
			List<List<Guid>> guidsBySegment = new List<List<Guid>>(SegmentIndices.Count);
			int totalGuidsCount = 0;

			// These don't need to be per segment.
			sceneIdParameter.Value = SceneId;
			distanceParameter.Value = InMemoryDistance;

			foreach (var index in SegmentIndices)
			{
				// Set the segment parameters.
				segmentXParameter.Value = index.Item1;
				segmentZParameter.Value = index.Item2;

				List<Guid> results = GetGuidsForSegment(context, command, segmentXParameter, segmentZParameter);
				totalGuidsCount += results.Count;
				guidsBySegment.Add(results);
			}

			// Don't store these per segment.
			EntityGuidResults = new List<Guid>(totalGuidsCount);
			foreach (var segmentGuids in guidsBySegment)
				EntityGuidResults.AddRange(segmentGuids);

			HasRun = true;
		}

		private List<Guid> GetGuidsForSegment(
			DatabaseContext context, 
			SqliteCommand command, 
			SqliteParameter segmentXParameter, 
			SqliteParameter segmentZParameter)
		{
			// Reads the guid column of every row as text. A null list marks the whole command
			// failed, but the caller's loop still goes on with an empty list for this segment.
			// Strings that do not parse as a Guid are skipped.
			List<string> results = context.ExecuteReader(command).GetValues("guid");
			if (results == null)
			{
				HasFailed = true;
				return new List<Guid>();
			}

			List<Guid> guids = new List<Guid>(results.Count);
			foreach (string guidString in results)
				if (Guid.TryParse(guidString, out Guid guid))
					guids.Add(guid);

			return guids;
		}

		public List<Guid> GetResults() => EntityGuidResults;
	}
}
