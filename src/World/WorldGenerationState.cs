/*
 * Mutable progress record for a generation run, holding its status, start time, list of zone and
 * module scopes, current scope index and an enumerator of bools.
 */
using System;
using System.Collections.Generic;

namespace IXNOREN.World
{
    public sealed class WorldGenerationState
    {
        public WorldGenerationStatus Status { get; set; } = WorldGenerationStatus.NotStarted;
        public DateTime GenerationStartTime { get; set; } = DateTime.MinValue;
        public List<WorldGenerationScope> GenerationScopes { get; set; }
        public int CurrentScopeIndex { get; set; } = 0;
        public IEnumerator<bool> GenerationIter { get; set; } = null;
    }
}
