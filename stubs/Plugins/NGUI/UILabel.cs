// Stand-in for NGUI's UILabel: keeps its text and settings. No font is loaded, so relativeSize is measured
// from the text alone: one unit per character (half for ASCII) across the widest line, one per line down.
using UnityEngine;

public class UILabel : UIWidget
{
	[SerializeField] string mText = "";
	[SerializeField] int mLineWidth = 0;
	[SerializeField] bool mEncoding = true;

	public string text
	{
		get { return mText; }
		set { mText = (value != null) ? value : ""; }
	}

	public int lineWidth
	{
		get { return mLineWidth; }
		set { mLineWidth = value; }
	}

	public bool supportEncoding
	{
		get { return mEncoding; }
		set { mEncoding = value; }
	}

	public Vector2 relativeSize
	{
		get
		{
			string[] lines = mText.Split('\n');
			float width = 0f;
			foreach (string line in lines)
			{
				float w = 0f;
				foreach (char c in line)
				{
					w += (c < 0x80) ? 0.5f : 1f;
				}
				width = Mathf.Max(width, w);
			}
			return new Vector2(width, lines.Length);
		}
	}
}
