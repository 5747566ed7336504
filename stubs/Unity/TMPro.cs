// Stand-in for TextMesh Pro (TMPro): text components keep their text and settings.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_ColorGradient : ScriptableObject
    {
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        string content = "";

        public virtual string text
        {
            get { return content; }
            set { content = value ?? ""; }
        }

        public bool enableAutoSizing { get; set; }
        public TMP_ColorGradient colorGradientPreset { get; set; }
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
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        string current = "";

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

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
    }
}
