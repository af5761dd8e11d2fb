/*
 * Stand-in for Unity's Object: a destroyed object compares equal to null, and Destroy runs the
 * OnDisable and OnDestroy messages before marking it destroyed.
 */
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public string name { get; set; }

        public static bool operator ==(Object left, Object right)
        {
            bool leftNull = (object)left == null || left.destroyed;
            bool rightNull = (object)right == null || right.destroyed;
            return leftNull || rightNull ? leftNull && rightNull : ReferenceEquals(left, right);
        }

        public static bool operator !=(Object left, Object right) => !(left == right);

        public static implicit operator bool(Object target) => target != null;

        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => base.GetHashCode();

        public static void Destroy(Object target)
        {
            if (target is GameObject owner)
            {
                foreach (Component component in owner.Components.ToList()) Destroy(component);
                owner.destroyed = true;
            }
            else if (target is Component component && !component.destroyed)
            {
                if (component is Behaviour behaviour && behaviour.isActiveAndEnabled)
                    component.Run("OnDisable");
                component.Run("OnDestroy");
                component.destroyed = true;
            }
        }
    }
}
