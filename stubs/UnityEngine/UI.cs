// Stand-in for the Unity engine's UI (UnityEngine.Events, UnityEngine.UI, UnityEngine.EventSystems): controls
// hold their values and raise their events only when a value changes; nothing is drawn. Not the engine.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke()
        {
            foreach (UnityAction a in listeners.ToArray()) a();
        }
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke(T0 arg)
        {
            foreach (UnityAction<T0> a in listeners.ToArray()) a(arg);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        /// <summary>
        /// Always set here; in Unity EventSystem.current is null until an EventSystem is present in
        /// the scene.
        /// </summary>
        public static EventSystem current = new EventSystem();
        /// <summary>
        /// Always false, so no pointer ever counts as over UI; Unity reports whether the pointer is
        /// over an object of the EventSystem.
        /// </summary>
        public bool IsPointerOverGameObject() { return false; }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        private bool on;
        public bool isOn
        {
            get { return on; }
            set { if (on == value) return; on = value; onValueChanged.Invoke(value); }
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue = 0;
        public float maxValue = 1;
        public bool wholeNumbers;
        private float current;

        /// <summary>Clamped to the slider's range (and rounded with wholeNumbers), as the engine does.</summary>
        public float value
        {
            get { return current; }
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (wholeNumbers) v = Mathf.RoundToInt(v);
                if (v == current) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        private string current = string.Empty;
        public string text
        {
            get { return current; }
            set { value = value ?? string.Empty; if (current == value) return; current = value; onValueChanged.Invoke(value); }
        }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }
        public class DropdownEvent : UnityEvent<int> { }

        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();
        private int current;

        public int value
        {
            get { return current; }
            set
            {
                int v = Mathf.Clamp(value, 0, options.Count - 1 < 0 ? 0 : options.Count - 1);
                if (v == current) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }

        /// <summary>Empties the list and sets the value to 0 without an event.</summary>
        public void ClearOptions() { options.Clear(); current = 0; }
        public void AddOptions(List<string> texts)
        {
            foreach (string t in texts) options.Add(new OptionData(t));
        }
    }
}
