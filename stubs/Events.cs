// Stand-in for Unity's API: UnityEngine.Events. Listeners added by the scene (or copied by Instantiate, pointed
// at the copies of their targets) and by the scripts are called in order. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> listeners = new List<Delegate>();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (UnityAction listener in listeners.Cast<UnityAction>().ToList())
            {
                listener();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);

        // A persistent void call (set by the scene) takes no argument.
        public void Invoke(T0 arg0)
        {
            foreach (Delegate listener in listeners.ToList())
            {
                if (listener is UnityAction<T0> call)
                {
                    call(arg0);
                }
                else
                {
                    ((UnityAction)listener)();
                }
            }
        }
    }
}
