/*
 * Stand-in for the game's terrain heightmap: a square of terrain with four corner heights, whose
 * corner rebuild turns each height into a normalized ocean depth below a fixed water level.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class Heightmap : MonoBehaviour
{
    private const float WaterLevel = 30f;
    /// <summary>
    /// Metres of water that give the full depth of 1.
    /// </summary>
    private const float FullDepth = 10f;
    private static readonly List<Heightmap> enabledMaps = new List<Heightmap>();

    public float[] m_cornerHeights = new float[4];
    public float m_width = 64f;
    private readonly float[] oceanDepths = new float[4];

    public static Heightmap FindHeightmap(Vector3 point)
    {
        foreach (Heightmap map in enabledMaps)
        {
            Vector3 centre = map.transform.position;
            if (Math.Abs(point.x - centre.x) <= map.m_width / 2 &&
                Math.Abs(point.z - centre.z) <= map.m_width / 2) return map;
        }
        return null;
    }

    private void Awake() => UpdateCornerDepths();

    private void OnEnable() => enabledMaps.Add(this);

    private void OnDisable() => enabledMaps.Remove(this);

    public void Regenerate() => UpdateCornerDepths();

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateCornerDepths()
    {
        for (int i = 0; i < 4; i++)
            oceanDepths[i] = Math.Clamp((WaterLevel - m_cornerHeights[i]) / FullDepth, 0f, 1f);
    }

    public float[] GetOceanDepth() => (float[])oceanDepths.Clone();
}
