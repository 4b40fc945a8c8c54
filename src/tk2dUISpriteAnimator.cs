/*
 * Plays sprite animation on UI time, so it keeps running while timeScale is near zero.
 */
using UnityEngine;

[AddComponentMenu("2D Toolkit/UI/Core/tk2dUISpriteAnimator")]
public class tk2dUISpriteAnimator : tk2dSpriteAnimator {

	public override void LateUpdate() {
		UpdateAnimation(tk2dUITime.deltaTime);
	}
}
