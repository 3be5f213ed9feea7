// Stand-in for TextMeshPro (TMPro): texts keep their string, font and colour.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_FontAsset : Object
	{
	}

	public class TMP_Text : MaskableGraphic
	{
		public string text = "";
		public TMP_FontAsset font;
	}

	public class TextMeshProUGUI : TMP_Text
	{
	}
}
