/*
 * Stand-in for the game's terrain heightmap and water volume. A heightmap is a square of terrain
 * whose corner rebuild turns its four corner heights into normalized ocean depths below a fixed
 * water level. A water volume, on Start, finds the heightmap beneath it, detects its four corner
 * depths from it (or a forced or uniform depth) and passes them to its surface's material.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class Heightmap : MonoBehaviour
{
    private const float WaterLevel = 30f;
    // Metres of water that give the full depth of 1.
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

public class WaterVolume : MonoBehaviour
{
    private Heightmap m_heightmap;
    // Changed in place, never replaced.
    private float[] m_normalizedDepth = new float[4];
    // The depth of all four corners once detected as equal; -1 means none.
    private float m_oneDepth = -1f;
    // Gives all four corners this depth when not negative.
    public float m_forceDepth = -1f;
    private MeshRenderer m_waterSurface;

    private void Awake() => m_waterSurface = gameObject.AddComponent<MeshRenderer>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Start()
    {
        m_heightmap = Heightmap.FindHeightmap(transform.position);
        DetectWaterDepth();
        SetupMaterial();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnEnable()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnDisable()
    {
    }

    private void DetectWaterDepth()
    {
        if (m_forceDepth >= 0f) Fill(m_forceDepth);
        else if (m_oneDepth >= 0f) Fill(m_oneDepth);
        else if (m_heightmap != null)
        {
            float[] oceans = m_heightmap.GetOceanDepth();
            for (int i = 0; i < 4; i++) m_normalizedDepth[i] = oceans[i];
            if (oceans[0] == oceans[1] && oceans[1] == oceans[2] && oceans[2] == oceans[3])
                m_oneDepth = oceans[0];
        }
    }

    private void Fill(float depth)
    {
        for (int i = 0; i < 4; i++) m_normalizedDepth[i] = depth;
    }

    private void SetupMaterial() => m_waterSurface.material.SetFloatArray("_depth", m_normalizedDepth);
}
