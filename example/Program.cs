/*
 * Plays the host's part: loads the plug-in as BepInEx's loader would, then, as the game would,
 * creates a heightmap and three water volumes on it and edits the terrain twice.
 * Arguments: the four corner heights of the first edit (default 35 25 28 20).
 */
using System;
using System.Globalization;
using System.Linq;
using BepInEx;
using UnityEngine;
using Object = UnityEngine.Object;

var plugins = new GameObject("BepInEx");
foreach (Type type in typeof(ShoreSync.WaterRefresh).Assembly.GetTypes()
    .Where(type => type.IsDefined(typeof(BepInPlugin), false)))
    plugins.AddComponent(type);

var terrain = new GameObject("Terrain").AddComponent<Heightmap>();
var volumes = new[] { new Vector3(-10f, 30f, -10f), new Vector3(10f, 30f, 10f), new Vector3(0f, 30f, 20f) }
    .Select((position, i) =>
    {
        var water = new GameObject("Water " + i);
        water.transform.position = position;
        water.SetActive(false);
        var volume = water.AddComponent<WaterVolume>();
        if (i == 2) volume.m_forceDepth = 0.5f;
        water.SetActive(true);
        return volume;
    }).ToArray();

float[] heights = args.Length == 4
    ? args.Select(arg => float.Parse(arg, CultureInfo.InvariantCulture)).ToArray()
    : new[] { 35f, 25f, 28f, 20f };
Array.Copy(heights, terrain.m_cornerHeights, 4);
terrain.Regenerate();

volumes[1].gameObject.SetActive(false);
Array.Copy(heights.Reverse().ToArray(), terrain.m_cornerHeights, 4);
terrain.Regenerate();
volumes[1].gameObject.SetActive(true);

foreach (WaterVolume volume in volumes)
    Console.WriteLine("{0} depths: {1}", volume.name, string.Join(" ", volume.gameObject
        .GetComponent<MeshRenderer>().material.GetFloatArray("_depth")
        .Select(depth => depth.ToString("F2", CultureInfo.InvariantCulture))));

Object.Destroy(plugins);
