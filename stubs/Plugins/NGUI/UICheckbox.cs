// Stand-in for NGUI's UICheckbox: a check box that keeps its state and flips it when clicked. Checking one of
// a radio group (same radioButtonRoot) unchecks the others.
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
	public bool startsChecked = true;
	public Transform radioButtonRoot;

	bool mChecked = true;
	bool mStarted = false;

	public bool isChecked
	{
		get { return mChecked; }
		set
		{
			if (radioButtonRoot == null || value || !mStarted)
			{
				Set(value);
			}
		}
	}

	void Start()
	{
		mChecked = startsChecked;
		mStarted = true;
	}

	void OnClick()
	{
		if (enabled)
		{
			isChecked = !isChecked;
		}
	}

	void Set(bool state)
	{
		if (!mStarted)
		{
			mChecked = state;
			startsChecked = state;
		}
		else if (mChecked != state)
		{
			if (radioButtonRoot != null && state)
			{
				UICheckbox[] cbs = radioButtonRoot.GetComponentsInChildren<UICheckbox>(true);
				for (int i = 0; i < cbs.Length; ++i)
				{
					if (cbs[i] != this && cbs[i].radioButtonRoot == radioButtonRoot)
					{
						cbs[i].Set(false);
					}
				}
			}
			mChecked = state;
		}
	}
}
