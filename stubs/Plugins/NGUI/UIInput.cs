// Stand-in for NGUI's UIInput: a text entry field; it keeps the text and shows it on its label.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public UILabel label;

	string mText = "";

	public string text
	{
		get { return mText; }
		set
		{
			mText = (value != null) ? value : "";
			if (label != null)
			{
				label.text = mText;
			}
		}
	}
}
