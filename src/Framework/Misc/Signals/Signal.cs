/*
 * Keeps an ordered list of callbacks with no duplicates. Emit in both subclasses runs over a
 * snapshot of that list, so slots may connect or disconnect during an emit.
 */
using System;
using System.Collections.Generic;

namespace Misc.Core.Signals
{
    /// <summary>
    /// A list of slots that Emit calls in the order they were connected.
    /// </summary>
    public class SignalBase<TSlot> where TSlot : class
    {
        protected readonly List<TSlot> _slots = new List<TSlot>();

        public bool Connected { get { return _slots.Count > 0; } }

        public void Connect(TSlot slot)
        {
            // A slot that is already present is not added twice, so a single Disconnect removes it
            // completely.
            if (!_slots.Contains(slot))
                _slots.Add(slot);
        }

        public void Disconnect(TSlot slot)
        {
            _slots.Remove(slot);
        }
    }

    public class Signal<T> : SignalBase<Action<T>>
    {
        public void Emit(T value)
        {
            // ToArray copies the list first: slots added during this emit wait for the next one,
            // and slots removed mid-emit still get this value.
            foreach (Action<T> slot in _slots.ToArray())
                slot(value);
        }
    }

    public class ParamSignal : SignalBase<Action<object[]>>
    {
        public void Emit(params object[] args)
        {
            foreach (Action<object[]> slot in _slots.ToArray())
                slot(args);
        }
    }
}
