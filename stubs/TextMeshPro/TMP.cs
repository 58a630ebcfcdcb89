// Stand-in for TextMeshPro (TMPro): TMP_Text and TextMeshProUGUI keep their text; TMP_Dropdown opens and keeps its value.
using System;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [UnityEngine.SerializeField] protected string m_text = "";
        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public void SetText(string sourceText) => text = sourceText;
        public void SetText(string sourceText, float arg0) => text = string.Format(sourceText.Replace("{0}", "{0:0.##}"), arg0);
    }

    public class TextMeshProUGUI : TMP_Text { }
    public class TextMeshPro : TMP_Text { }

    /// <summary>Opens and keeps its value as uGUI's Dropdown does.</summary>
    public class TMP_Dropdown : Dropdown { }
}
