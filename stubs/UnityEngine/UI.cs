// Part of the stand-in for the Unity engine: the uGUI components and UnityEvent.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    // A Text or Image; its object gets a RectTransform when the graphic is added.
    public class Graphic : Behaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    // The host clicks it with onClick.Invoke().
    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Toggle : Behaviour
    {
        /// <summary>
        /// A plain field; Unity's Toggle.isOn setter also raises onValueChanged.
        /// </summary>
        public bool isOn;
    }

    public class Slider : Behaviour
    {
        /// <summary>
        /// A plain field, unlike Unity's Slider, whose value setter clamps to the slider's range
        /// and raises onValueChanged.
        /// </summary>
        public float value;
    }

    public class InputField : Behaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();
        private readonly List<UnityAction> persistent = new List<UnityAction>();   // wired while a scene is built

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
            if (Engine.built != null)
                persistent.Add(call);
        }

        // A clone keeps the scene's wiring, aimed at the clone's own objects; listeners added in play are not copied.
        internal UnityEvent CloneFor(Dictionary<Object, Object> map)
        {
            var copy = new UnityEvent();
            foreach (UnityAction call in persistent)
            {
                UnityAction wired = call.Target is Object target && map.TryGetValue(target, out Object mapped)
                    ? (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), mapped, call.Method) : call;
                copy.listeners.Add(wired);
                copy.persistent.Add(wired);
            }
            return copy;
        }

        // The listeners added in play; the scene's wiring stays.
        public void RemoveAllListeners()
        {
            listeners.RemoveAll(call => !persistent.Contains(call));
        }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
                call();
        }
    }
}
