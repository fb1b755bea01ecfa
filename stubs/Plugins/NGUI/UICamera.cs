// Stand-in for NGUI's UICamera: the component on a camera that turns touches into NGUI events.
// Host surface: UICamera.Click(go) presses the object as the player's tap would. Like NGUI it sends
// OnPress(true), OnPress(false) and OnClick() to the object, with currentCamera and currentTouch set while
// the events run. UICamera.Drag(go, delta) is a finger put on the object, moved by delta and lifted: OnPress(true),
// OnDrag(delta), OnPress(false). Both return false, sending nothing, when the object could not be hit (inactive, or
// its collider disabled).
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
	}

	static List<UICamera> mList = new List<UICamera>();

	public static Camera currentCamera = null;
	public static MouseOrTouch currentTouch = null;

	public bool allowMultiTouch = true;

	void Awake()
	{
		mList.Add(this);
	}

	void OnDestroy()
	{
		mList.Remove(this);
	}

	public static bool Click(GameObject go)
	{
		if (go == null || !go.activeInHierarchy)
		{
			return false;
		}
		Collider col = go.GetComponent<Collider>();
		if (col != null && !col.enabled)
		{
			return false;
		}

		Camera cam = null;
		foreach (UICamera uc in mList)
		{
			if (uc != null && uc.enabled && uc.gameObject.activeInHierarchy)
			{
				cam = uc.GetComponent<Camera>();
				if (cam != null)
				{
					break;
				}
			}
		}
		if (cam == null)
		{
			cam = Camera.main;
		}

		currentCamera = cam;
		currentTouch = new MouseOrTouch();
		if (cam != null)
		{
			Vector3 p = cam.WorldToScreenPoint(go.transform.position);
			currentTouch.pos = new Vector2(p.x, p.y);
		}

		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);

		currentTouch = null;
		return true;
	}

	public static bool Drag(GameObject go, Vector2 delta)
	{
		if (go == null || !go.activeInHierarchy)
		{
			return false;
		}
		Collider col = go.GetComponent<Collider>();
		if (col != null && !col.enabled)
		{
			return false;
		}
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		return true;
	}
}
