/*
 * Keeps the world's zones in insertion order, matched by id with ordinal comparison. Point lookups
 * return the first zone containing the point, so where zones overlap the earlier one wins. Zones
 * are written to saves only during world generation. Loading reuses the existing Zone objects when
 * the saved count matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXNOREN.SaveLoad;

namespace IXNOREN.World
{
    public sealed class ZoneMap : ISaveable<ZoneMapSection>
    {
        public Arda Parent { get; private set; }
        private List<Zone> Zones { get; set; } = new List<Zone>();

        public ZoneMap(Arda parent)
        {
            this.Parent = parent;
        }

        public void TrackZone(string id, int originX, int originZ, int dimensionsX, int dimensionsZ)
        {
            // Repeated ids are refused with a warning. GetZone never finds a null or empty id, so
            // such ids are not checked for repeats.
            if (GetZone(id) != null)
            {
                Logger.Warning($"Attempting track zone '{id}' multiple times.");
                return;
            }

            Zones.Add(new Zone(this, id, originX, originZ, dimensionsX, dimensionsZ));
        }

        public Zone GetZoneAt(float x, float z)
        {
            // Casting truncates toward zero, so -0.5 becomes 0 and falls in a zone starting at 0.
            return GetZoneAt((int)x, (int)z);
        }

        public Zone GetZoneAt(int x, int z)
        {
            if(Zones == null)
            {
                return null;
            }

            foreach (var zone in Zones)
            {
                if (zone.IsPointInZone(x, z))
                {
                    return zone;
                }
            }

            return null;
        }

        public List<string> GetAllZoneIds()
        {
            return new List<string>(Zones.Select(z => z.Id));
        }

        public List<Zone> GetAllZones()
        {
            // Returns a copy of the list; the Zone objects themselves are shared.
            return new List<Zone>(Zones);
        }

        public Zone GetZone(string id)
        {
            if (string.IsNullOrEmpty(id))
                return null;

            return Zones.Find(z => string.Equals(z.Id, id, StringComparison.Ordinal));
        }

        public void OnSave(ZoneMapSection saveSection, int slot, string sceneId, SaveAction saveAction)
        {
            if(saveAction != SaveAction.WorldGeneration)
            {
                return;
            }

            // An existing array is resized to match Zones, keeping the sections it already holds.
            var zoneSections = saveSection.Zones;
            // Array.Resize allocates a fresh array when the saved one is null, and drops trailing
            // sections when there are fewer zones.
            Array.Resize(ref zoneSections, Zones.Count);
            saveSection.Zones  = zoneSections;

            for (int i = 0; i < Zones.Count; i++)
            {
                saveSection.Zones[i] = SaveUtils.InstantiateSection(saveSection.Zones[i]);
                Zones[i].OnSave(saveSection.Zones[i], slot, sceneId, saveAction);
            }
        }

        public void OnLoad(ZoneMapSection saveSection, int slot, string sceneId)
        {
            // Only create new zone containers if the saved count differs from the current count.
            if (Zones.Count != saveSection.Zones.Length)
            {
                // Fresh zones hold only the parent until OnLoad below fills them.
                Zones = new List<Zone>(saveSection.Zones.Length);
                foreach (var section in saveSection.Zones)
                {
                    Zones.Add(new Zone(this));
                }
            }

            // Load, or reload, all zone data back into container objects.
            for (int i = 0; i < Zones.Count; i++)
            {
                // Zones and sections pair up by index, so zone order must match between save and
                // load.
                Zones[i].OnLoad(saveSection.Zones[i], slot, sceneId);
            }
        }
    }
}
