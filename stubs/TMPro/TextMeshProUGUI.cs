// Stand-in for TextMeshPro's UI text (TMPro): keeps the text, colour and font size, draws nothing.
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>Base of TextMeshPro texts.</summary>
    public abstract class TMP_Text : Graphic
    {
        [UnityEngine.SerializeField] private string _text = string.Empty;
        [UnityEngine.SerializeField] private float _fontSize = 36f;

        public virtual string text
        {
            get => _text;
            set => _text = value;
        }

        public float fontSize
        {
            get => _fontSize;
            set => _fontSize = value;
        }
    }

    /// <summary>A text on a UI canvas.</summary>
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
