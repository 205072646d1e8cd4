/*
 * Runs only in the editor outside play mode, walking the whole hierarchy under this object every
 * frame. It logs images without a sprite and FtButtons without animation, and restyles any Text
 * whose font is named Arial: it sets the default font and size, white colour and overflow
 * wrapping, and adds a black Outline.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class FontFixer : MonoBehaviour {

	[SerializeField]
	private Font _defaultFont;

	void Update(){
		if(Application.isEditor && !Application.isPlaying){
			FixChildren(transform);
		}
	}

	private void FixChildren(Transform o) {
		if(o.GetComponent<Image>() != null && o.GetComponent<Image>().sprite == null) {
			Debug.LogError("Missing Image", o);
		}

		if(o.GetComponent<FtButton> () != null && !o.GetComponent<FtButton> ().HasAnimation) {
			Debug.LogError("Missing FtButton Graphic", o);
		}

		if(o.GetComponent<Text> () != null) {
			var t = o.GetComponent<Text>();

			if(t.font == null) {
				Debug.LogWarning("Text missing font reference", o);
			}else if(t.font.name == "Arial") {
				t.font = _defaultFont;
				t.fontSize = 30;
				t.verticalOverflow = VerticalWrapMode.Overflow;
				t.horizontalOverflow = HorizontalWrapMode.Overflow;
				t.color = Color.white;
				var outline = t.gameObject.AddComponent<Outline>();
				outline.effectColor = Color.black;
			}
		}
			
		// Recursion is depth-first, so every descendant is checked, not only direct children.
		for(int i = 0; i < o.childCount; i++) {
			FixChildren(o.GetChild(i));
		}
	}

}
