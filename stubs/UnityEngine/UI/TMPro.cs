// Stand-in for TextMeshPro (TMPro): text components keep their text, size and colour gradient; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// This stub's gradient asset holds no fields, unlike TextMeshPro's, which keeps four corner
    /// colours and a colour mode.
    /// </summary>
    public class TMP_ColorGradient : ScriptableObject { }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected TMP_ColorGradient m_fontColorGradientPreset;

        public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }
        public float fontSize { get { return m_fontSize; } set { m_fontSize = value; } }
        public TMP_ColorGradient colorGradientPreset { get { return m_fontColorGradientPreset; } set { m_fontColorGradientPreset = value; } }

        public void SetText(string sourceText) { text = sourceText; }
    }

    public class TextMeshPro : TMP_Text { }

    public class TextMeshProUGUI : TMP_Text { }
}
