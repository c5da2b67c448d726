/*
 * Writes the transforms and synced data of many entities back to their entity_instance rows in one
 * transaction. The constructor copies each entity into an EntityInstanceUpdateRecord, so changes
 * made to the entities afterwards do not affect what gets written. RunsOwnCommand is true, so the
 * command job calls RunCommand, which runs one parameterised UPDATE per record, matched on guid,
 * and reuses a single command object. Every row it updates is also marked as spawned.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

using Mono.Data.Sqlite;
using UnityEngine;
using IXNOREN.Entities;


namespace IXNOREN.Database
{
    public sealed class UpdateEntitiesCommand : DatabaseCommandBase
    {
        public override DatabaseCommandType CommandType => DatabaseCommandType.Update;
        public override bool RunsOwnCommand => true;
        public override bool StoreResults => false;

        private const string CommandSql = @"
            UPDATE entity_instance
            SET
                segment_index_x = @segment_index_x,
                segment_index_z = @segment_index_z,
                position_x = @position_x,
                position_y = @position_y,
                position_z = @position_z,
                rotation_x = @rotation_x,
                rotation_y = @rotation_y,
                rotation_z = @rotation_z,
                rotation_w = @rotation_w,
                scale_x = @scale_x,
                scale_y = @scale_y,
                scale_z = @scale_z,
                has_spawned = 1,
                data = @data
            WHERE
                guid = @guid";

        /// <summary>
        /// Holds one record per entity given to the constructor, in the same order; it is filled
        /// once and not changed afterwards.
        /// </summary>
        private List<EntityInstanceUpdateRecord> UpdateData;

        public UpdateEntitiesCommand(List<Entity> entities, int segmentsPerDimension, int segmentDimensions)
        {
            UpdateData = new List<EntityInstanceUpdateRecord>(entities.Count);

            foreach (Entity entity in entities)
            {
                UpdateData.Add(new EntityInstanceUpdateRecord(entity, segmentsPerDimension, segmentDimensions));
            }
        }

        public override void RunCommand(DatabaseContext context)
        {
            // All rows commit together; if any ExecuteNonQuery throws, the transaction is disposed
            // without Commit and the exception reaches ProcessCustomCommands, which marks the
            // command failed.
            using var transaction = context.DbConnection.BeginTransaction();
            using var command = context.DbConnection.CreateCommand();

            command.CommandText = CommandSql;

            // The parameters are created once and only their values change per row, so every
            // UPDATE reuses the same SQL text.
            var guidParameter = command.CreateAndAddParameter("@guid");
            var segmentIndexXParameter = command.CreateAndAddParameter("@segment_index_x");
            var segmentIndexZParameter = command.CreateAndAddParameter("@segment_index_z");
            var positionXParameter = command.CreateAndAddParameter("@position_x");
            var positionYParameter = command.CreateAndAddParameter("@position_y");
            var positionZParameter = command.CreateAndAddParameter("@position_z");
            var rotationXParameter = command.CreateAndAddParameter("@rotation_x");
            var rotationYParameter = command.CreateAndAddParameter("@rotation_y");
            var rotationZParameter = command.CreateAndAddParameter("@rotation_z");
            var rotationWParameter = command.CreateAndAddParameter("@rotation_w");
            var scaleXParameter = command.CreateAndAddParameter("@scale_x");
            var scaleYParameter = command.CreateAndAddParameter("@scale_y");
            var scaleZParameter = command.CreateAndAddParameter("@scale_z");
            var dataParameter = command.CreateAndAddParameter("@data");

            foreach (var update in UpdateData)
            {
                // The guid is bound as its string form, not as a Guid value.
                guidParameter.Value = update.Guid.ToString();
                segmentIndexXParameter.Value = update.SegmentIndexX;
                segmentIndexZParameter.Value = update.SegmentIndexZ;
                positionXParameter.Value = update.PositionX;
                positionYParameter.Value = update.PositionY;
                positionZParameter.Value = update.PositionZ;
                rotationXParameter.Value = update.RotationX;
                rotationYParameter.Value = update.RotationY;
                rotationZParameter.Value = update.RotationZ;
                rotationWParameter.Value = update.RotationW;
                scaleXParameter.Value = update.ScaleX;
                scaleYParameter.Value = update.ScaleY;
                scaleZParameter.Value = update.ScaleZ;
                dataParameter.Value = update.Data;

                command.ExecuteNonQuery();
            }

            transaction.Commit();

            // Sets its own flags; ProcessCustomCommands sets HasRun again in its finally block.
            HasRun = true;
            HasFailed = false;
        }


        /// <summary>
        /// A plain value copy of one entity, taken when the command is built.
        /// </summary>
        private sealed class EntityInstanceUpdateRecord
        {
            public int SegmentIndexX;
            public int SegmentIndexZ;
            public float PositionX;
            public float PositionY;
            public float PositionZ;
            public float RotationX;
            public float RotationY;
            public float RotationZ;
            public float RotationW;
            public float ScaleX;
            public float ScaleY;
            public float ScaleZ;
            public string Data;
            public Guid Guid;

            public EntityInstanceUpdateRecord(Entity entity, int segmentsPerDimension, int segmentDimensions)
            {
                // Position and rotation are in world space; scale is the local scale.
                PositionX = entity.transform.position.x;
                PositionY = entity.transform.position.y;
                PositionZ = entity.transform.position.z;

                RotationX = entity.transform.rotation.x;
                RotationY = entity.transform.rotation.y;
                RotationZ = entity.transform.rotation.z;
                RotationW = entity.transform.rotation.w;

                ScaleX = entity.transform.localScale.x;
                ScaleY = entity.transform.localScale.y;
                ScaleZ = entity.transform.localScale.z;

                // Divides the position by the segment size, clamps it to the valid index range,
                // then truncates. With segmentDimensions 256 and segmentsPerDimension 4: x 700
                // gives 2.73 and index 2, x -10 clamps to 0, and x 2000 clamps to 3.
                // segmentsPerDimension must be at least 1, otherwise Math.Clamp throws because its
                // maximum is below its minimum.
                SegmentIndexX = (int)Math.Clamp(PositionX / segmentDimensions, 0f, segmentsPerDimension - 1);
                SegmentIndexZ = (int)Math.Clamp(PositionZ / segmentDimensions, 0f, segmentsPerDimension - 1);

                // Null when the entity has no Monitor, so the data parameter is bound as null.
                Data = entity.Monitor?.GetSyncedDataJson();
                Guid = entity.InstanceGuid;
            }
        }
    }
}
