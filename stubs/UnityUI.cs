// Stand-in for Unity's scenes (UnityEngine.SceneManagement) and UI (UnityEngine.Events,
// UnityEngine.UI), TextMeshPro (TMPro) and the Input System (UnityEngine.InputSystem): not those
// packages, only the members that src/ and the start call.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        Action calls;
        public void AddListener(Action call) => calls += call;
        public void Invoke() => calls?.Invoke();
    }

    public class UnityEvent<T0>
    {
        Action<T0> calls;
        public void AddListener(Action<T0> call) => calls += call;
        public void Invoke(T0 arg) => calls?.Invoke(arg);
    }
}

namespace UnityEngine.UI
{
    public class Slider : Behaviour
    {
        float current;
        public UnityEvent<float> onValueChanged = new();
        /// <summary>A new value calls the listeners, also when a script sets it.</summary>
        public float value
        {
            get => current;
            // This stub stores any value as given. Unity's Slider clamps it to minValue and
            // maxValue (0 to 1 by default).
            set
            {
                if (current == value) return;
                current = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
        public UnityEvent onClick = new();
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Behaviour
    {
        public string text = "";
    }

    public class TMP_InputField : UnityEngine.Behaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button }

    /// <summary>The controls as the host sets them, by path. Not part of the Input System's API.</summary>
    public static class Controls
    {
        internal static readonly Dictionary<string, (Vector2 value, int downFrame)> state = new();
        public static void Set(string path, Vector2 value)
        {
            state.TryGetValue(path, out var old);
            bool goesDown = old.value.magnitude == 0 && value.magnitude > 0;
            state[path] = (value, goesDown ? Time.frameCount + 1 : old.downFrame);
        }
        internal static Vector2 Read(string path) => state.TryGetValue(path, out var s) ? s.value : default;
    }

    public class InputAction
    {
        readonly List<(string composite, List<string> paths)> bindings = new();
        bool enabled;

        /// <summary>
        /// The name and type are ignored in this stub. The Input System's InputAction keeps them as
        /// its name and type.
        /// </summary>
        public InputAction(string name = null, InputActionType type = default, string binding = null)
        {
            if (binding != null) AddBinding(binding);
        }

        public void AddBinding(string path) => bindings.Add((null, new List<string> { path }));
        /// <summary>Parts of a 2DVector come as Up, Down, Left, Right.</summary>
        public CompositeSyntax AddCompositeBinding(string composite)
        {
            bindings.Add((composite, new List<string>()));
            return new CompositeSyntax(bindings[^1].paths);
        }

        public void Enable() => enabled = true;
        public void Disable() => enabled = false;

        /// <summary>The binding actuated most wins.</summary>
        public TValue ReadValue<TValue>() where TValue : struct
        {
            Vector2 best = default;
            foreach (var (composite, p) in enabled ? bindings : new())
            {
                Vector2 v = composite == null ? Controls.Read(p[0])
                    : new Vector2(Controls.Read(p[3]).magnitude - Controls.Read(p[2]).magnitude, Controls.Read(p[0]).magnitude - Controls.Read(p[1]).magnitude);
                if (v.magnitude > 1) v = new Vector2(v.x / v.magnitude, v.y / v.magnitude);
                if (v.magnitude > best.magnitude) best = v;
            }
            return (TValue)(object)best;
        }

        public bool WasPressedThisFrame() => enabled && bindings.SelectMany(b => b.paths)
            .Any(p => Controls.state.TryGetValue(p, out var s) && s.downFrame == Time.frameCount);

        public class CompositeSyntax
        {
            readonly List<string> parts;
            internal CompositeSyntax(List<string> parts) { this.parts = parts; }
            public CompositeSyntax With(string name, string binding)
            {
                parts.Add(binding);
                return this;
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        /// <summary>The load happens at the end of the frame.</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.pendingScene = sceneBuildIndex;
        internal static void Raise(int index) => sceneLoaded?.Invoke(new Scene { buildIndex = index }, LoadSceneMode.Single);
    }
}
