/*
 * Registers water volumes under the heightmap they stand on, so a corner rebuild finds the
 * volumes it must refresh.
 */
using System.Collections.Generic;

namespace ShoreSync
{
    public sealed partial class WaterRefresh
    {
        /// <summary>
        /// Returns null when the volume has no heightmap. Start and then OnEnable both register a
        /// volume, so one already in the list is not added again.
        /// </summary>
        private Heightmap Register(WaterVolume volume)
        {
            var terrain = terrainOf.GetValue(volume) as Heightmap;
            if (terrain == null) return null;
            if (!byTerrain.TryGetValue(terrain, out List<WaterVolume> volumes))
            {
                volumes = new List<WaterVolume>();
                byTerrain.Add(terrain, volumes);
            }
            if (!volumes.Contains(volume)) volumes.Add(volume);
            return terrain;
        }
    }
}
