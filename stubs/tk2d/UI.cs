// Stand-in for 2D Toolkit (tk2d) UI: buttons, tweened buttons and scrollable areas. A button, pressed by
// the host, sends the message the scene gives it (a method name and an argument) to its target.
using UnityEngine;

public class tk2dUIBaseItemControl : MonoBehaviour
{
	public tk2dUIItem uiItem;
}

public class tk2dUIItem : MonoBehaviour
{
	/// <summary>The object that receives the message (this one when unset).</summary>
	public GameObject sendMessageTarget;
	public string SendMessageOnClickMethodName = "";
	/// <summary>The argument the message carries: a string, or a number for a receiver that takes an
	/// int (a station's or depot's Clicked(int)); none when null.</summary>
	public object SendMessageOnClickArgument;
	[SerializeField] bool isEnabled = true;

	public bool IsEnabled { get { return isEnabled; } }
	public void Enable(bool enabled) { isEnabled = enabled; }

	/// <summary>Host: a press. It is ignored while the button is disabled or its object inactive.</summary>
	public bool Click()
	{
		if (!isEnabled || !gameObject.activeInHierarchy)
		{
			Debug.Log("(button " + name + " is " + (isEnabled ? "inactive" : "disabled") + ")");
			return false;
		}
		if (string.IsNullOrEmpty(SendMessageOnClickMethodName)) return false;
		GameObject target = sendMessageTarget != null ? sendMessageTarget : gameObject;
		return Engine.SendMessage(target, SendMessageOnClickMethodName, SendMessageOnClickArgument);
	}
}

public class tk2dUITweenItem : tk2dUIBaseItemControl { }

public class tk2dUIScrollableArea : MonoBehaviour
{
	public float percent { get; set; }
}
