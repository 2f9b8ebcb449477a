// Stand-in for the engine's UI (UnityEngine.UI, UnityEngine.EventSystems): plain data, nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }
    public class EventSystem : UIBehaviour { }
    public class PointerEventData { public PointerEventData(EventSystem eventSystem) { } }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }
    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
        public TextAnchor alignment { get; set; }
        /// <summary>
        /// The width is estimated as half the font size per character. For example, 10 characters
        /// at size 14 give 70. Unity measures the font's glyphs.
        /// </summary>
        public float preferredWidth => (text ?? "").Length * fontSize * 0.5f;
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public struct ColorBlock
    {
        public Color disabledColor { get; set; }
        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f)
        };
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
        /// <summary>
        /// Empty body: nothing becomes selected.
        /// </summary>
        public virtual void Select() { }
    }

    public class Button : Selectable { }
    public class Toggle : Selectable { public bool isOn { get; set; } }

    public class Slider : Selectable
    {
        float max = 1, v;
        public float maxValue { get => max; set { max = value; this.value = v; } }
        public float value { get => v; set => v = Mathf.Clamp(value, 0, max); }
    }

    public class ScrollRect : UIBehaviour
    {
        public float verticalNormalizedPosition { get; set; }
    }

    public class InputField : Selectable
    {
        string t = "";
        public string text { get => t; set { t = value ?? ""; if (characterLimit > 0 && t.Length > characterLimit) t = t.Substring(0, characterLimit); if (textComponent != null) textComponent.text = t; } }
        public Text textComponent { get; set; }   // the label that shows the text
        public int characterLimit { get; set; }
        public int selectionFocusPosition { get; set; }
        public void ActivateInputField() { selectionFocusPosition = t.Length; }
        public override void Select() => ActivateInputField();
        public virtual void OnPointerClick(PointerEventData eventData) => ActivateInputField();
    }
}
