/*
 * Draws a pass-target marker that hides itself when the completion probability is not above zero,
 * grows with that probability, turns to face away from the pass origin, and spins its inner part.
 */
using DG.Tweening;
using UnityEngine;

public class PlayerTarget : MonoBehaviour
{
	[SerializeField] Transform _innerTarget;

	float _completionProbability;
	public float CompletionProbability
	{
		get
		{
			return _completionProbability;
		}
		set
		{
			_completionProbability = value;
			// Called directly because an inactive object gets no Unity Update, so the setter is
			// what can switch it back on.
			Update();
		}
	}

	Vector2 _passOrigin;
	public Vector2 PassOrigin
	{
		get
		{
			return _passOrigin;
		}
		set
		{
			_passOrigin = value;
			Update();
		}
	}

	void Update()
	{
		gameObject.SetActive(CompletionProbability > 0);

		// Example: probability 1 gives a scale of (1 + 0.3) × 1.3 = 1.69.
		transform.localScale = Vector3.one * (CompletionProbability + 0.3f) * 1.3f;

		// Turns the sprite's up axis toward the direction from the pass origin, at most 45 degrees
		// per second.
		Quaternion lookRotation = Quaternion.FromToRotation(new Vector2(0f, 1f), (transform.position.ToVector2() - PassOrigin).normalized);
		float rotateDegreesPerSecond = 45;
		transform.rotation = Quaternion.RotateTowards(transform.rotation, lookRotation, rotateDegreesPerSecond * Time.deltaTime);

		float rotateZDegreesPerSecond = 90;
		_innerTarget.eulerAngles = new Vector3(0f, 0f, Time.timeSinceLevelLoad * rotateZDegreesPerSecond);
	}
}
