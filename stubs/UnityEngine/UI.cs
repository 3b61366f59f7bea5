// Stand-in for Unity's UI package (UnityEngine.UI): buttons, toggles, input fields and images,
// with the members the game calls. Not Unity's code.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public Button.ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public Toggle.ToggleEvent onValueChanged = new ToggleEvent();
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        private string value = "";

        public InputField.OnChangeEvent onValueChanged { get; } = new OnChangeEvent();

        /// <summary>Setting another text reports it to onValueChanged, as Unity's field does.</summary>
        public string text
        {
            get { return value; }
            set
            {
                string next = value ?? "";
                if (next != this.value)
                {
                    this.value = next;
                    onValueChanged.Invoke(next);
                }
            }
        }
    }

    public abstract class Graphic : MonoBehaviour
    {
        public virtual Material material { get; set; }
    }

    public class Image : Graphic
    {
    }

    public class Text : Graphic
    {
        public string text { get; set; }
    }
}
