// Stand-in for TextMesh Pro (TMPro): text components keep their text and settings.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257,
        Top = 258,
        TopRight = 260,
        Left = 513,
        Center = 514,
        Right = 516,
        BottomLeft = 1025,
        Bottom = 1026,
        BottomRight = 1028
    }

    public enum FontStyles
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        Underline = 4
    }

    public class TMP_FontAsset : Object
    {
    }

    public class TMP_ColorGradient : ScriptableObject
    {
        public Color topLeft = Color.white;
        public Color topRight = Color.white;
        public Color bottomLeft = Color.white;
        public Color bottomRight = Color.white;
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        string content = "";

        public virtual string text
        {
            get { return content; }
            set { content = value ?? ""; }
        }

        public TMP_FontAsset font { get; set; }
        public float fontSize { get; set; } = 36f;
        public float fontSizeMin { get; set; }
        public float fontSizeMax { get; set; }
        public bool enableAutoSizing { get; set; }
        public FontStyles fontStyle { get; set; }
        public TextAlignmentOptions alignment { get; set; }
        public bool richText { get; set; } = true;
        public bool enableVertexGradient { get; set; }
        public TMP_ColorGradient colorGradientPreset { get; set; }
        public int maxVisibleCharacters { get; set; } = 99999;
        public float alpha
        {
            get { return color.a; }
            set
            {
                Color c = color;
                c.a = value;
                color = c;
            }
        }

        public float preferredWidth => content.Length * fontSize * 0.5f;
        public float preferredHeight => fontSize;

        public void SetText(string value)
        {
            text = value;
        }

        public void ForceMeshUpdate()
        {
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }

    public class TMP_InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        public class SubmitEvent : UnityEvent<string>
        {
        }

        string current = "";

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public SubmitEvent onSubmit { get; set; } = new SubmitEvent();
        public TMP_Text textComponent { get; set; }
        public Graphic placeholder { get; set; }
        public int characterLimit { get; set; }
        public bool isFocused => false;

        public string text
        {
            get { return current; }
            set
            {
                string v = value ?? "";
                if (v != current)
                {
                    current = v;
                    onValueChanged.Invoke(v);
                }
            }
        }

        public void ActivateInputField()
        {
        }

        public void DeactivateInputField()
        {
        }
    }
}
