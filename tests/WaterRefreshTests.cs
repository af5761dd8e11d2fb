using System;
using System.Collections;
using System.IO;
using System.Linq;
using BepInEx;
using HarmonyLib;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace ShoreSync.Tests
{
    // The plug-in's hooks and active instance are process-wide, so these tests run one at a time.
    [Collection("plugin")]
    public sealed class WaterRefreshTests : IDisposable
    {
        private static readonly float[] Heights = { 35f, 25f, 28f, 20f };
        private static readonly float[] Edited = { 0f, 0.5f, 0.2f, 1f };
        /// <summary>
        /// These are the start-up depths: corner heights start at 0, and (30-0)/10 = 3 clamps to 1.
        /// </summary>
        private static readonly float[] Deep = { 1f, 1f, 1f, 1f };
        private readonly string folder = Directory.CreateTempSubdirectory().FullName;
        private readonly StringWriter output = new StringWriter();
        private readonly TextWriter console = Console.Out;
        private readonly GameObject plugins = new GameObject("BepInEx");
        private readonly GameObject world = new GameObject("Terrain");
        private readonly Heightmap terrain;

        public WaterRefreshTests()
        {
            Paths.ConfigPath = folder;
            Console.SetOut(output);
            terrain = world.AddComponent<Heightmap>();
        }

        public void Dispose()
        {
            Object.Destroy(world);
            Object.Destroy(plugins);
            Console.SetOut(console);
            Directory.Delete(folder, true);
        }

        private string Config => Path.Combine(folder, "quaritra.shoresync.water.cfg");

        private WaterRefresh Load() => plugins.AddComponent<WaterRefresh>();

        /// <summary>
        /// The game object stays inactive while it is set up, so m_forceDepth and the preset
        /// heightmap are in place before OnEnable and Start run on activation.
        /// </summary>
        private static WaterVolume Water(float forced = -1f, Heightmap terrain = null)
        {
            var water = new GameObject("Water");
            water.SetActive(false);
            var volume = water.AddComponent<WaterVolume>();
            volume.m_forceDepth = forced;
            AccessTools.Field(typeof(WaterVolume), "m_heightmap").SetValue(volume, terrain);
            water.SetActive(true);
            return volume;
        }

        private void Edit(float[] heights)
        {
            Array.Copy(heights, terrain.m_cornerHeights, 4);
            terrain.Regenerate();
        }

        private static float[] Rendered(WaterVolume volume) =>
            volume.gameObject.GetComponent<MeshRenderer>().material.GetFloatArray("_depth");

        /// <summary>
        /// Counts log lines by splitting on their marker, since n occurrences give n+1 pieces.
        /// </summary>
        private int Refreshes() => output.ToString().Split("Refreshed water at").Length - 1;

        /// <summary>
        /// GetPatchInfo gives null for a method never patched, and null &gt; 0 is false.
        /// </summary>
        private static bool Patched() =>
            Harmony.GetPatchInfo(AccessTools.Method(typeof(Heightmap), "UpdateCornerDepths"))?.Postfixes.Count > 0;

        [Fact]
        public void StartAndRebuildRefreshOnlyChangedUnforcedVolumes()
        {
            Load();
            WaterVolume volume = Water();
            Water(0.5f);
            // Only the unforced volume changes, and the repeated edit changes nothing, so one
            // refresh is logged in all.
            Edit(Heights);
            Edit(Heights);

            Assert.Contains("Enabled = True", File.ReadAllText(Config));
            Assert.Equal(Edited, Rendered(volume));
            Assert.Equal(1, Refreshes());
        }

        [Fact]
        public void DisabledInConfigPatchesNothing()
        {
            File.WriteAllText(Config, "[Water]\nEnabled = false\n");
            Load();
            WaterVolume volume = Water();
            Edit(Heights);

            Assert.False(Patched());
            Assert.Equal(Deep, Rendered(volume));
        }

        [Fact]
        public void EnableRefreshesOnlyAfterStartAndDisableUnregisters()
        {
            WaterRefresh refresh = Load();
            Edit(Heights);
            WaterVolume volume = Water(terrain: terrain);
            // OnEnable ran before Start, and Start itself reads the already edited depths, so no
            // refresh is logged.
            Assert.Equal(0, Refreshes());

            volume.gameObject.SetActive(false);
            Assert.Empty((IDictionary)AccessTools.Field(typeof(WaterRefresh), "byTerrain").GetValue(refresh));
            Edit(Heights.Reverse().ToArray());
            Assert.Equal(Edited, Rendered(volume));

            // The reversed heights give 1, 0.2, 0.5 and 0, and the volume picks them up only once
            // it is enabled again.
            volume.gameObject.SetActive(true);
            Assert.Equal(Edited.Reverse(), Rendered(volume));
        }

        [Fact]
        public void FailedRefreshStopsAllRefreshing()
        {
            Load();
            WaterVolume good = Water();
            // A two-element depth array can't hold four corners, so this volume's refresh is
            // expected to fail.
            AccessTools.Field(typeof(WaterVolume), "m_normalizedDepth").SetValue(Water(), new float[2]);
            Edit(Heights);
            Edit(Heights.Reverse().ToArray());

            Assert.Contains("refresh stopped", output.ToString());
            // The reversed edit never reached the good volume, because the failure stopped
            // refreshing for all volumes.
            Assert.Equal(Edited, Rendered(good));
        }

        [Fact]
        public void DestroyRemovesPatches()
        {
            Load();
            WaterVolume volume = Water();
            Object.Destroy(plugins);
            Edit(Heights);

            Assert.False(Patched());
            Assert.Equal(Deep, Rendered(volume));
        }

        [Fact]
        public void OnlyTwelveRefreshesAreLogged()
        {
            Load();
            WaterVolume[] volumes = Enumerable.Range(0, 13).Select(_ => Water()).ToArray();
            Edit(Heights);

            // All 13 volumes change, but only 12 refreshes are logged.
            Assert.Equal(12, Refreshes());
            Assert.Equal(Edited, Rendered(volumes[12]));
        }
    }
}
