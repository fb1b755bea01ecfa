using UnityEngine;

public class MultiNumber : MonoBehaviour
{
	public int value;
	public UIAlignedSprite[] sprites;
	public bool zeroFill;

	public void SetNumber(int v)
	{
		value = v;
		
		int n = 0;
		Vector2 pos = Vector2.zero;
		for (int i = 0; i < sprites.Length; ++i)
		{
			pos = sprites[i].Offset;
			
			// Fills sprites from the lowest digit up: index 0 shows ones, index 1 tens, and so on.
			// Digits beyond sprites.Length are dropped.
			n = v % 10;
			// Without zeroFill only leading zero digits are hidden, so 105 shows as "105".
			if (zeroFill || v > 0)
			{
				sprites[i].enabled = true;
			}
			else
			{
				sprites[i].enabled = false;
			}
			
			// The digit value becomes the sprite's horizontal offset, so digit glyphs must sit in
			// 0-9 order.
			pos.x = n;
			sprites[i].Offset = pos;
			v /= 10;
		}
	}
}
