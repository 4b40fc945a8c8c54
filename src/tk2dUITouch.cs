/*
 * Holds a read-only copy of a touch, built from a Unity Touch or from explicit values, so
 * non-touch input can take the same form.
 */
using UnityEngine;

public struct tk2dUITouch {
	public const int MOUSE_POINTER_FINGER_ID = 9999;
	
	/// <summary>
	/// Calling this() sets every field to its default first, which a struct constructor needs
	/// before it can use property setters.
	/// </summary>
	public tk2dUITouch(TouchPhase _phase, int _fingerId, Vector2 _position, Vector2 _deltaPosition, float _deltaTime) : this() {
		phase = _phase;
		fingerId = _fingerId;
		position = _position;
		deltaPosition = _deltaPosition;
		deltaTime = _deltaTime;
	}
	
	public tk2dUITouch(Touch touch) : this() {
		phase = touch.phase;
		fingerId = touch.fingerId;
		position = touch.position;
		deltaPosition = touch.deltaPosition;
		deltaTime = touch.deltaTime;
	}
	
	// copy of Touch properties
	public TouchPhase phase { get; private set; }
	public int fingerId { get; private set; }
	public Vector2 position { get; private set; }
	public Vector2 deltaPosition { get; private set; }
	public float deltaTime { get; private set; }
	
	public override string ToString()
	{
		// Joins phase, finger id, position, delta position and delta time with commas.
		return phase.ToString() + "," + fingerId + "," + position + "," + deltaPosition + "," + deltaTime;
	}
}
