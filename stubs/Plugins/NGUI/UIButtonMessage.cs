// Stand-in for NGUI's UIButtonMessage: when its object is clicked (see UICamera.Click), it sends
// functionName to target (its own object when unset) with the button's object as the argument; with
// includeChildren to every active object under the target as well.
// There is no back key here, so SetBackButtonDisable has nothing to turn off.
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;
	public bool includeChildren;

	public void SetBackButtonDisable()
	{
	}

	void OnClick()
	{
		if (!enabled || string.IsNullOrEmpty(functionName))
		{
			return;
		}
		if (target == null)
		{
			target = gameObject;
		}
		if (!includeChildren)
		{
			target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
			return;
		}
		foreach (Transform t in target.GetComponentsInChildren<Transform>())
		{
			t.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
}
