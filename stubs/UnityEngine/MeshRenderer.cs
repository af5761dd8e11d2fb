/*
 * Stand-in for Unity's MeshRenderer and Material: the material keeps the float arrays passed to
 * it, so a run can read back what would be rendered.
 */
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class MeshRenderer : Component
    {
        public Material material { get; set; } = new Material();
    }

    public sealed class Material
    {
        private readonly Dictionary<string, float[]> arrays = new Dictionary<string, float[]>();

        public void SetFloatArray(string name, float[] values) => arrays[name] = (float[])values.Clone();

        public float[] GetFloatArray(string name) =>
            arrays.TryGetValue(name, out float[] values) ? (float[])values.Clone() : null;
    }
}
