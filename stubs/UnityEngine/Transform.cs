/*
 * Stand-in for Unity's Transform and Vector3: a position, printed as Unity prints it.
 */
using System.Globalization;

namespace UnityEngine
{
    public sealed class Transform
    {
        public Vector3 position { get; set; }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }
}
