// Stand-in for the TextMeshPro asset (TMPro): text widgets that keep their text and colour.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.MaskableGraphic
    {
        public virtual string text { get; set; } = "";
        public Color32 faceColor { get; set; } = new Color32(255, 255, 255, 255);
    }

    public class TextMeshProUGUI : TMP_Text { }
}
