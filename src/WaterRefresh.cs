/*
 * Keeps each water volume's depth data in step with the terrain beneath it by hooking the game's
 * water and terrain code. Awake resolves private water fields and methods by reflection, then
 * installs postfixes on water Start, OnEnable and OnDisable and on the terrain corner rebuild.
 * Volumes are grouped by heightmap in byTerrain, which Register fills and the disable hook
 * empties. When corners are rebuilt, each volume on that heightmap whose depths differ from the
 * new ocean depths reruns the game's own depth detection and material setup. Every hook first
 * reads the static active instance, so clearing it after a failure turns them all into no-ops.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;

namespace ShoreSync
{
    [BepInPlugin(Id, "ShoreSync Water", "0.3.3")]
    public sealed partial class WaterRefresh : BaseUnityPlugin
    {
        private const string Id = "quaritra.shoresync.water";
        /// <summary>
        /// Read by the static postfixes; null means setup failed, refreshing stopped, or the plugin
        /// was destroyed.
        /// </summary>
        private static WaterRefresh active;
        /// <summary>
        /// Shared placeholder value; only whether a volume has a key in started matters.
        /// </summary>
        private static readonly object StartedMarker = new object();

        /// <summary>
        /// A heightmap's entry is removed once its last volume is disabled, so lookups never see an
        /// empty list.
        /// </summary>
        private readonly Dictionary<Heightmap, List<WaterVolume>> byTerrain =
            new Dictionary<Heightmap, List<WaterVolume>>();
        /// <summary>
        /// Weak keys do not keep destroyed volumes alive. Unity calls OnEnable before Start on
        /// first activation, so this marks volumes that have run Start.
        /// </summary>
        private readonly ConditionalWeakTable<WaterVolume, object> started =
            new ConditionalWeakTable<WaterVolume, object>();
        private Harmony harmony;
        private FieldInfo terrainOf;
        private FieldInfo depthsOf;
        private FieldInfo uniformOf;
        private FieldInfo forcedOf;
        private FieldInfo surfaceOf;
        private MethodInfo detect;
        private MethodInfo material;
        /// <summary>
        /// Counts logged refreshes; logging stops after 12.
        /// </summary>
        private int reports;

        private void Awake()
        {
            // When disabled, nothing is patched and active stays null.
            if (!Config.Bind("Water", "Enabled", true,
                "Refresh physical and rendered water depths after terrain rebuilds.").Value)
                return;

            try
            {
                terrainOf = AccessTools.Field(typeof(WaterVolume), "m_heightmap");
                depthsOf = AccessTools.Field(typeof(WaterVolume), "m_normalizedDepth");
                uniformOf = AccessTools.Field(typeof(WaterVolume), "m_oneDepth");
                forcedOf = AccessTools.Field(typeof(WaterVolume), "m_forceDepth");
                surfaceOf = AccessTools.Field(typeof(WaterVolume), "m_waterSurface");
                detect = AccessTools.Method(typeof(WaterVolume), "DetectWaterDepth");
                material = AccessTools.Method(typeof(WaterVolume), "SetupMaterial");
                // All seven lookups are checked before any patch is installed.
                if (detect == null || material == null || terrainOf == null ||
                    depthsOf == null || uniformOf == null || forcedOf == null ||
                    surfaceOf == null) throw new MissingMethodException(
                        "Valheim water depth methods");

                harmony = new Harmony(Id);
                Hook(typeof(WaterVolume), "Start", "WaterStarted");
                Hook(typeof(WaterVolume), "OnEnable", "WaterEnabled");
                Hook(typeof(WaterVolume), "OnDisable", "WaterDisabled");
                Hook(typeof(Heightmap), "UpdateCornerDepths", "CornersRebuilt");
                active = this;
                Logger.LogInfo("ShoreSync water refresh ready. Updates are event-driven.");
            }
            catch (Exception error)
            {
                active = null;
                // Hook may have patched some methods before one failed; this removes those.
                if (harmony != null) harmony.UnpatchSelf();
                Logger.LogWarning("ShoreSync water refresh could not start: " + error);
            }
        }

        private void Hook(Type type, string original, string patch)
        {
            MethodInfo method = AccessTools.Method(type, original);
            if (method == null) throw new MissingMethodException(type.Name, original);
            // The postfix is a static method of this class, looked up by name; Harmony fills its
            // __instance parameter with the patched object.
            harmony.Patch(method, postfix: new HarmonyMethod(typeof(WaterRefresh), patch));
        }

        private static void WaterStarted(WaterVolume __instance)
        {
            WaterRefresh refresh = active;
            if (refresh == null) return;
            // Adds the marker only when absent, so repeated Start calls are harmless.
            refresh.started.GetValue(__instance, _ => StartedMarker);
            refresh.Register(__instance);
        }

        private static void WaterEnabled(WaterVolume __instance)
        {
            WaterRefresh refresh = active;
            if (refresh == null || !refresh.started.TryGetValue(__instance, out _)) return;
            Heightmap terrain = refresh.Register(__instance);
            if (terrain != null) refresh.RefreshTerrain(terrain);
        }

        private static void WaterDisabled(WaterVolume __instance)
        {
            WaterRefresh refresh = active;
            if (refresh == null) return;
            // The heightmap is read from the volume again, so it must still match the key it was
            // registered under.
            var terrain = refresh.terrainOf.GetValue(__instance) as Heightmap;
            if (terrain == null ||
                !refresh.byTerrain.TryGetValue(terrain, out List<WaterVolume> volumes)) return;
            volumes.Remove(__instance);
            if (volumes.Count == 0) refresh.byTerrain.Remove(terrain);
        }

        private static void CornersRebuilt(Heightmap __instance)
        {
            if (active != null) active.RefreshTerrain(__instance);
        }

        private void RefreshTerrain(Heightmap terrain)
        {
            if (!byTerrain.TryGetValue(terrain, out List<WaterVolume> volumes)) return;
            // Fetched once per rebuild and compared with every volume on this heightmap.
            float[] oceans = terrain.GetOceanDepth();
            try
            {
                foreach (WaterVolume volume in volumes)
                {
                    // Skips destroyed or inactive volumes and those with a non-negative forced
                    // depth.
                    if (volume == null || !volume.isActiveAndEnabled ||
                        (float)forcedOf.GetValue(volume) >= 0f) continue;
                    var values = (float[])depthsOf.GetValue(volume);
                    if (!TerrainRules.DepthChanged(oceans, values)) continue;
                    // Captured before detection changes the depths; null once 12 reports exist,
                    // which skips formatting.
                    string previous = reports < 12 ? Format(values) : null;
                    uniformOf.SetValue(volume, -1f);
                    // Valheim owns the level and every rendered-size multiplier;
                    // call its current detector instead of duplicating that logic.
                    detect.Invoke(volume, null);
                    // Runs after detection, so rendering uses the new depths.
                    material.Invoke(volume, null);
                    if (previous != null)
                    {
                        reports++;
                        Logger.LogInfo(string.Format(CultureInfo.InvariantCulture,
                            "Refreshed water at {0}: {1} -> {2}", volume.transform.position,
                            previous, Format(values)));
                    }
                }
            }
            catch (Exception error)
            {
                // Any failure stops all refreshing, because every hook checks active.
                active = null;
                byTerrain.Clear();
                Logger.LogWarning("ShoreSync water refresh stopped: " + error);
            }
        }

        private static string Format(float[] values)
        {
            // Needs at least four values; for example {1, 0.5, 0, 0.25} becomes
            // "1.0000|0.5000|0.0000|0.2500".
            return string.Format(CultureInfo.InvariantCulture, "{0:F4}|{1:F4}|{2:F4}|{3:F4}",
                values[0], values[1], values[2], values[3]);
        }

        private void OnDestroy()
        {
            // Clears active only if this instance set it.
            if (active == this) active = null;
            if (harmony != null) harmony.UnpatchSelf();
            byTerrain.Clear();
        }
    }
}
