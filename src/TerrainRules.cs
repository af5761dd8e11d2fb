/*
 * Decides when a water volume is out of step with the terrain beneath it.
 */
namespace ShoreSync
{
    internal static class TerrainRules
    {
        /// <summary>
        /// True when any of the four corners' depths in values differs from the heightmap's ocean
        /// depth in oceans.
        /// </summary>
        internal static bool DepthChanged(float[] oceans, float[] values)
        {
            for (int i = 0; i < 4; i++)
                if (values[i] != oceans[i]) return true;
            return false;
        }
    }
}
