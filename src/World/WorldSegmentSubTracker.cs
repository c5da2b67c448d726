/*
 * Tracks the load state of a square grid of world segments for one distance tier, driven by the
 * player's position. Each update maps the player to a segment index, and states are recomputed
 * only when that index changes. Cells within InMemoryRadius become InMemory, other loaded cells
 * become Deactivated, and cells Deactivated for more than 15 seconds become Unloaded. Set records
 * every real state change in one of three lists. These lists are cleared at the start of each
 * recompute, so listeners of the entered-segment event read only the changes from that move.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace IXNOREN.World
{
    public sealed class WorldSegment
    {
        public WorldSegmentState State;
        public WorldSegmentDistance Distance;
        /// <summary>
        /// Holds the Time.time at which State last changed; unload timing is measured from it.
        /// </summary>
        public float EnteredStateTime = 0f;
    }

    public sealed class WorldSegmentSubTracker
    {
        private WorldSegment[,] Segments = null;
        private const float TimeToUnload = 15f;

        public WorldSegmentDistance Distance { get; }
        public Arda Parent { get; private set; }
        public int SegmentsPerDimension { get; private set; }
        public int SegmentDimension { get; private set; }

        /// <summary>
        /// Holds changes from the latest recompute only, filled by Set; each entry is an (x, z)
        /// cell index.
        /// </summary>
        public List<(int x, int y)> SegmentsActivated { get; private set; } = null;
        public List<(int x,int y)> SegmentsDeactivated { get; private set; } = null;
        public List<(int x, int y)> SegmentsUnloaded { get; private set; } = null;

        public int PlayerSegmentX { get; private set; } = -1;
        public int PlayerSegmentZ { get; private set; } = -1;

        /// <summary>
        /// How far from the player (in segments) should be considered in memory.
        /// </summary>
        private int InMemoryRadius { get; }

        public WorldSegmentSubTracker(WorldSegmentDistance distance, Arda parent, int segmentsPerDimension, int segmentDimension, int inMemoryDistance)
        {
            Distance = distance;
            Parent = parent;
            this.SegmentsPerDimension = segmentsPerDimension;
            this.SegmentDimension = segmentDimension;
            // With 128 units and 64-unit segments this gives 3; with 100 units it gives 2.
            InMemoryRadius = inMemoryDistance / segmentDimension + 1; // add one to round up

            Segments = new WorldSegment[this.SegmentsPerDimension, this.SegmentsPerDimension];
            for (int z = 0; z < this.SegmentsPerDimension; z++)
            {
                for (int x = 0; x < this.SegmentsPerDimension; x++)
                {
                    Segments[x, z] = new WorldSegment();
                }
            }

            SegmentsActivated = new List<(int, int)>(this.SegmentsPerDimension * this.SegmentsPerDimension);
            SegmentsDeactivated = new List<(int, int)>(SegmentsActivated.Count);
            SegmentsUnloaded = new List<(int, int)>(SegmentsActivated.Count);

            // Cells begin in the enum's default state, so Set records a cell in SegmentsUnloaded
            // here only if that default differs from Unloaded.
            SetAll(WorldSegmentState.Unloaded);
        }

        public void OnUpdate()
        {
            // With no player object there is no update, so states stay as they were.
            if(GameManager.Instance?.PlayerData?.PlayerGo == null)
            {
                return;
            }

            var playerPos = GameManager.Instance.PlayerData.PlayerGo.transform.position;

            if (!HasPlayerEnteredSegment(ref playerPos))
            {
                return;
            }

            // The player has entered a new segment, update the world segment states to match.
            UpdateSegmentStates();

            // The event fires after the lists are filled, so handlers see this move's changes.
            Parent.Events.TriggerEnteredWorldSegmentEvent(this, PlayerSegmentX, PlayerSegmentZ);
        }

        private bool HasPlayerEnteredSegment(ref Vector3 position)
        {
            (int x,int z) = GetSegmentIndex(position.x, position.z);
            // The -1 start value makes the first update always count as entering a segment.
            if (PlayerSegmentX == -1 || x != PlayerSegmentX || z != PlayerSegmentZ)
            {
                PlayerSegmentX = x;
                PlayerSegmentZ = z;

                return true;
            }

            return false;
        }

        private (int x, int z) GetSegmentIndex(float worldX, float worldZ)
        {
            // World coordinates are clamped before division, so any point maps into the grid: with
            // world size 1024 and segment size 64, x -5 gives 0, 130 gives 2 and 2000 gives 15.
            worldX = Mathf.Clamp(worldX, 0, Parent.WorldDimensions - 1);
            worldZ = Mathf.Clamp(worldZ, 0, Parent.WorldDimensions - 1);

            return ((int)Mathf.Clamp(worldX / SegmentDimension, 0, SegmentsPerDimension-1),
                    (int)Mathf.Clamp(worldZ / SegmentDimension, 0, SegmentsPerDimension-1));
        }

        private void UpdateSegmentStates()
        {
            SegmentsActivated.Clear();
            SegmentsDeactivated.Clear();
            SegmentsUnloaded.Clear();

            // First flag all segments in memory radius. Which will also deactivate segments that are currently
            // active but no longer in range. We know all segments outside player's range should at least be deactivated.
            UpdateSegmentInMemoryDeactivated();

            // Runs after the in-memory pass, so segments that were just deactivated carry a fresh
            // timer and are not unloaded in the same recompute. Unloading is checked only when the
            // player changes segment, so a segment can stay Deactivated well past 15 seconds.
            UpdateSegmentUnloaded();
        }

        private void UpdateSegmentInMemoryDeactivated()
        {
            // Clamp the radius based on playerX
            int minX = Mathf.Clamp(PlayerSegmentX - InMemoryRadius, 0, SegmentsPerDimension);
            // The upper limit is exclusive, hence the +1: player segment 1 with radius 3 on a
            // 16-wide grid gives columns 0 to 4.
            int maxX = Mathf.Clamp(PlayerSegmentX + InMemoryRadius + 1, 0, SegmentsPerDimension);

            // Clamp the radius based on the playerZ
            int minZ = Mathf.Clamp(PlayerSegmentZ - InMemoryRadius, 0, SegmentsPerDimension);
            int maxZ = Mathf.Clamp(PlayerSegmentZ + InMemoryRadius + 1, 0, SegmentsPerDimension);

            // Flag all segments within the clamped area as InMemory, otherwise flag for deactivation
            for (int z = 0; z < SegmentsPerDimension; z++)
            {
                for (int x = 0; x < SegmentsPerDimension; x++)
                {
                    if (x >= minX && x < maxX && z >= minZ && z < maxZ)
                    {
                        Set(x, z, WorldSegmentState.InMemory);
                    }
                    else if (Segments[x, z].State != WorldSegmentState.Unloaded)
                    {
                        // Segments already Unloaded stay Unloaded; their timer is not restarted
                        // and they are not listed as deactivated again.
                        Set(x, z, WorldSegmentState.Deactivated);
                    }
                }
            }
        }

        private void UpdateSegmentUnloaded()
        {
            float time = Time.time;
            for (int y = 0; y < SegmentsPerDimension; y++)
            {
                for (int x = 0; x < SegmentsPerDimension; x++)
                {
                    // For all segment currently deactivated which have remained deactivated past the unload threshold
                    if (Segments[x,y].State == WorldSegmentState.Deactivated &&
                        time - Segments[x, y].EnteredStateTime > TimeToUnload)
                    {
                        // Listed in SegmentsUnloaded only; a segment that comes back into range
                        // later goes straight to InMemory.
                        Set(x, y, WorldSegmentState.Unloaded);
                    }
                }
            }
        }

        private void SetAll(WorldSegmentState state)
        {
            for (int z = 0; z < SegmentsPerDimension; z++)
            {
                for (int x = 0; x < SegmentsPerDimension; x++)
                {
                    Set(x, z, state);
                }
            }
        }

        private void Set(int x, int z, WorldSegmentState state)
        {
            // Writing the same state is ignored, so an unchanged segment keeps its timer and is
            // not listed again.
            if(Segments[x,z].State == state)
            {
                return;
            }

            Segments[x, z].State = state;
            Segments[x, z].EnteredStateTime = Time.time;

            switch (state)
            {
                case WorldSegmentState.InMemory:
                    SegmentsActivated.Add((x, z));
                    break;

                case WorldSegmentState.Deactivated:
                    SegmentsDeactivated.Add((x, z));
                    break;

                case WorldSegmentState.Unloaded:
                    SegmentsUnloaded.Add((x, z));
                    break;
            }
        }

        public bool IsSegmentInMemory(int x, int z)
        {
            // Indices outside the grid count as not in memory rather than throwing.
            if(x < 0 || z < 0 || x >= SegmentsPerDimension || z >= SegmentsPerDimension)
            {
                return false;
            }
            
            return Segments[x, z].State == WorldSegmentState.InMemory;
        }

        public bool IsSegmentInMemory(float worldX, float worldZ)
        {
            (int x, int z) = GetSegmentIndex(worldX, worldZ);
            return IsSegmentInMemory(x, z);
        }

        public WorldSegmentDistance GetSegmentDistance(int x, int z)
        {
            if (x < 0 || z < 0 || x >= SegmentsPerDimension || z >= SegmentsPerDimension)
            {
                // Out-of-grid indices report Far; inside the grid, the per-segment Distance field
                // is returned as stored.
                return WorldSegmentDistance.Far;
            }

            return Segments[x, z].Distance;
        }

        public WorldSegmentState GetSegmentState(float worldX, float worldZ)
        {
            (int x, int z) = GetSegmentIndex(worldX, worldZ);
            // The index is clamped by GetSegmentIndex, so any world point reads a real cell.
            return Segments[x, z].State;
        }

        public List<(int x, int z)> GetSegments(WorldSegmentState state)
        {
            // Returns a new list on each call, in z-major order; editing it does not affect the
            // tracker.
            List<(int x, int z)> segments = new List<(int x, int z)>(SegmentsPerDimension * SegmentsPerDimension);
            for (int z = 0; z < SegmentsPerDimension; z++)
            {
                for (int x = 0; x < SegmentsPerDimension; x++)
                {
                    if (Segments[x, z].State == state)
                    {
                        segments.Add((x, z));
                    }
                }
            }

            return segments;
        }
    }
}
