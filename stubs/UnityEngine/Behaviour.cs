/*
 * Stand-in for Unity's Behaviour and MonoBehaviour: a component that can be enabled and
 * disabled, and that runs Start once, after its first OnEnable.
 */
namespace UnityEngine
{
    public class Behaviour : Component
    {
        private bool isEnabled = true;
        private bool hasStarted;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (!gameObject.activeSelf || destroyed) return;
                if (value) Activate();
                else Run("OnDisable");
            }
        }

        public bool isActiveAndEnabled => isEnabled && !destroyed && gameObject.activeSelf;

        internal void Activate()
        {
            Run("OnEnable");
            if (hasStarted) return;
            hasStarted = true;
            Run("Start");
        }
    }

    public class MonoBehaviour : Behaviour
    {
    }
}
