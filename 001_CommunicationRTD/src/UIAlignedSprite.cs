using UnityEngine;

/// <summary>
/// A sprite that shows one cell of a sheet of equal cells (digits, letters): Tiling is the size of
/// a cell as a part of the sprite (0.1 for ten cells in a row) and Offset the cell to show, counted
/// in cells (x across, y down). The counters set Offset to pick a digit.
/// </summary>
public class UIAlignedSprite : UISprite
{
	[SerializeField] Vector2 mOffset = Vector2.zero;
	[SerializeField] Vector2 mTiling = Vector2.one;

	public Vector2 Offset
	{
		get { return mOffset; }
		set { mOffset = value; }
	}

	public Vector2 Tiling
	{
		get { return mTiling; }
		set { mTiling = value; }
	}
}
