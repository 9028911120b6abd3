// Stand-in for Unity's Input System (UnityEngine.InputSystem): no device is read; each action holds
// one value, which the device side (the start, the tests) sets with Set.
using System;

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        public event Action<CallbackContext> started;
        public event Action<CallbackContext> canceled;
        private Vector2 value;
        private bool enabled;

        public void Enable() => enabled = true;
        public void Disable() => enabled = false;

        // The current value, the default while disabled; a button reads 1 while held.
        public T ReadValue<T>() where T : struct
        {
            var current = enabled ? value : Vector2.zero;
            return (T)(typeof(T) == typeof(float) ? current.x : (object)current);
        }

        // The device side: a button is (1, 0), a stick or touch (x, y). started fires when the value
        // leaves the default, canceled when it returns to it; a disabled action fires nothing.
        public void Set(Vector2 newValue)
        {
            bool wasDefault = value == Vector2.zero;
            value = newValue;
            if (!enabled || wasDefault == (value == Vector2.zero)) return;
            if (wasDefault) started?.Invoke(default);
            else canceled?.Invoke(default);
        }

        public struct CallbackContext
        {
        }
    }
}
