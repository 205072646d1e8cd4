/*
 * Lays a centred row of hash sprites across the field width, and when hit at a point, pops nearby
 * hashes larger with a red glow that eases back over 1.6 s. It also runs in edit mode, so the row
 * is rebuilt whenever the component is enabled.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

[ExecuteInEditMode]
public class QbBackLine : MonoBehaviour {
	public SpriteRenderer HashTemplate;
	List<SpriteRenderer> Hashes;

	float _spaceBetweenHashes = 3;

	Color _inactiveGlowColor = new Color(0.2f, 0.2f, 0.2f, 0.5f);


	void OnEnable()
	{
		Hashes = new List<SpriteRenderer>();
		// Clears old children first so that enabling again does not stack duplicate hashes.
		transform.ClearChildren();
		for (int i = 0; i < NumHashes; ++i) {
			Hashes.Add(this.InstantiateT(HashTemplate, transform, new Vector3(StartPosX + i * _spaceBetweenHashes, 0f)));
		}
	}

	float NumHashes { get { return Mathf.FloorToInt(Field.FIELD_WIDTH / _spaceBetweenHashes); } }
	/// <summary>
	/// Shifts the row left by half its length to centre it on x = 0.
	/// </summary>
	float StartPosX { get { return -NumHashes/2 * _spaceBetweenHashes; } }

	public void HitByQb(Vector2 pos) {
		int pivotHash = Mathf.FloorToInt((pos.x - StartPosX) / _spaceBetweenHashes);
		// Affects hashes from pivot−3 up to pivot+2, clamped to the row.
		for (int i = Mathf.Max(0, pivotHash - 3); i < Mathf.Min(NumHashes, pivotHash + 3); ++i) {
			// Scale is 6 divided by the square root of the distance, taken as at least 1. Example:
			// a distance of 4 gives 3, and any distance up to 1 gives 6.
			TweenEnlargeHash(Hashes[i], 6f / Mathf.Pow(Mathf.Max(1f, Vector2.Distance(Hashes[i].transform.position, pos)), 0.5f));
		}
	}
	void TweenEnlargeHash(SpriteRenderer hash, float scale) {
		hash.transform.localScale = Vector3.one * scale;
		Transform hashGlow =hash.transform.GetChild(0);
		hashGlow.GetComponent<SpriteRenderer>().color = Color.red;
		hash.transform.DOScale(Vector3.one * 1f, 1.6f).SetEase(Ease.OutCubic);
		hashGlow.GetComponent<SpriteRenderer>().DOColor(_inactiveGlowColor, 1.6f).SetEase(Ease.OutCubic);
	}

}
