// A stand-in for Unity's UI module (UnityEngine.UI), not the module itself: what the scripts and the example call.
using System;

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }

    public class InputField : Component
    {
        string current = "";

        public event Action<string> onValueChanged;

        public string text
        {
            get => current;
            set
            {
                if (current == value) return;
                current = value;
                onValueChanged?.Invoke(value);
            }
        }

        /// <summary>
        /// Does nothing here; Unity focuses the field.
        /// </summary>
        public void ActivateInputField() { }
    }
}
