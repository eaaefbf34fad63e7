// Stand-in for Unity's UnityEvent and UnityAction (UnityEngine.Events): run-time listeners only.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>A listener without arguments.</summary>
    public delegate void UnityAction();

    /// <summary>A listener with one argument.</summary>
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// Listener list shared by the event types. The listeners are not serialized, so a clone starts
    /// with none (and a list created lazily, whatever way the clone was made).
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] private List<Delegate> _calls;

        private List<Delegate> Calls => _calls ??= new List<Delegate>();

        public void RemoveAllListeners()
        {
            Calls.Clear();
        }

        protected void Add(Delegate call)
        {
            Calls.Add(call);
        }

        protected void Remove(Delegate call)
        {
            Calls.RemoveAll(c => c.Equals(call));
        }

        /// <summary>Listeners added or removed during an Invoke take effect from the next one.</summary>
        protected Delegate[] Snapshot()
        {
            return Calls.ToArray();
        }
    }

    /// <summary>An event without arguments, such as Button.onClick.</summary>
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);

        public void RemoveListener(UnityAction call) => Remove(call);

        public void Invoke()
        {
            foreach (Delegate call in Snapshot())
            {
                ((UnityAction)call)();
            }
        }
    }

    /// <summary>An event with one argument, such as Slider.onValueChanged.</summary>
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in Snapshot())
            {
                ((UnityAction<T0>)call)(arg0);
            }
        }
    }
}
