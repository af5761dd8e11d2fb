/*
 * Stand-in for the game's water volume: on Start it finds the heightmap beneath it, detects its
 * four corner depths from that heightmap (or a forced or uniform depth) and passes them to its
 * water surface's material.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class WaterVolume : MonoBehaviour
{
    private Heightmap m_heightmap;
    /// <summary>
    /// Changed in place, never replaced.
    /// </summary>
    private float[] m_normalizedDepth = new float[4];
    /// <summary>
    /// The depth of all four corners once detected as equal; -1 means none.
    /// </summary>
    private float m_oneDepth = -1f;
    /// <summary>
    /// Gives all four corners this depth when not negative.
    /// </summary>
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
