// Stand-in for Unity's Input System (UnityEngine.InputSystem): actions bound to control paths that the host sets;
// an action bound to four keys reads them as a 2D vector (up, down, left, right).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        /// <summary>
        /// Empty in this stub, whereas Unity's context carries the triggering control and its
        /// value.
        /// </summary>
        public struct CallbackContext { }

        internal static readonly List<InputAction> enabledActions = new List<InputAction>();
        internal readonly string[] bindings;
        public event Action<CallbackContext> performed, canceled;
        /// <summary>
        /// Every argument is treated as a binding here, whereas Unity's constructor takes the
        /// action's name first and a single binding.
        /// </summary>
        public InputAction(params string[] bindings) { this.bindings = bindings; }
        public void Enable() { if (!enabledActions.Contains(this)) enabledActions.Add(this); }
        public void Disable() => enabledActions.Remove(this);
        public T ReadValue<T>() => enabledActions.Contains(this) ? (T)Value : default;
        float Control(int index) => InputSystem.controls.GetValueOrDefault(bindings[index]);
        object Value => bindings.Length == 4 ? new Vector2(Control(3) - Control(2), Control(0) - Control(1)) : Control(0);
        internal float Magnitude => Value is Vector2 vector ? vector.magnitude : MathF.Abs((float)Value);

        internal void Changed(float before)
        {
            if (Magnitude > 0) performed?.Invoke(default);
            else if (before > 0) canceled?.Invoke(default);
        }
    }

    public static class InputSystem
    {
        internal static readonly Dictionary<string, float> controls = new Dictionary<string, float>();
        public static void Press(string controlPath) => Set(controlPath, 1);
        public static void Release(string controlPath) => Set(controlPath, 0);

        public static void MoveMouse(float deltaX, float deltaY)
        {
            Set("<Mouse>/delta/x", deltaX);
            Set("<Mouse>/delta/y", deltaY);
        }

        internal static void EndFrame() => MoveMouse(0, 0);

        static void Set(string controlPath, float value)
        {
            List<InputAction> bound = InputAction.enabledActions.Where(a => a.bindings.Contains(controlPath)).ToList();
            List<float> before = bound.Select(a => a.Magnitude).ToList();
            controls[controlPath] = value;
            for (int i = 0; i < bound.Count; i++) bound[i].Changed(before[i]);
        }
    }
}
