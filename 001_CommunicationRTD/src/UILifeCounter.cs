/*
 * Draws party life as max, slash, current in one row of number sprites, reading Party each time
 * UpdateSprite runs. Awake disables the component so it does no per-frame work.
 */
using UnityEngine;

public class UILifeCounter : UICounterStatic
{
	private void Awake()
	{
		enabled = false;
	}
	
    /// <summary>
    /// スプライトが見える初期化済みの前提で、スプライトを更新する
    /// </summary>
	public override void UpdateSprite()
    {
		int maxLife = Party.MaxLife;
		int slashIndex = 0;
        Figure = NumberSprites.Length;
        Vector2 offset = new Vector2(0f, 0f);
		int iconIndex = 0;
		
		for(; iconIndex < Figure; ++iconIndex)
		{
        	// Digits go least significant first, each picking its atlas strip with Offset.y = 10 -
        	// digit; e.g. max life 250 fills sprites 0 to 2 with offsets 10, 5, 8 and puts the
        	// slash in sprite 3.
        	offset.y = 10 - maxLife % 10;
        	NumberSprites[iconIndex].Offset = offset;
        	NumberSprites[iconIndex].enabled = true;
			NumberSprites[iconIndex].spriteName = "life_number";
			NumberSprites[iconIndex].Tiling = new Vector2(1f, 0.091f);

	        maxLife = maxLife / 10;
			++slashIndex;
			if(0 == maxLife)
			{
				break;
			}
		}
		NumberSprites[slashIndex].spriteName = "life_slash";
		NumberSprites[slashIndex].Tiling = new Vector2(1f, 1f);
		NumberSprites[slashIndex].Offset = new Vector2(0f, 0f);
		NumberSprites[slashIndex].enabled = true;
		++slashIndex;

		int FigureStart = slashIndex;
		Counter = Party.Life;
		int life = Counter;
		
		// Current life digits follow the slash; e.g. life 90 writes offsets 10 and 1 into sprites
		// 4 and 5.
		for(iconIndex = FigureStart; iconIndex < Figure; ++iconIndex)
		{
        	offset.y = 10 - life % 10;
        	NumberSprites[iconIndex].Offset = offset;
        	NumberSprites[iconIndex].enabled = true;
			NumberSprites[iconIndex].spriteName = "life_number";
			NumberSprites[iconIndex].Tiling = new Vector2(1f, 0.091f);
			
	        life = life / 10;
			if(0 == life)
			{
				break;
			}
		}

        // break leaves iconIndex on the last written digit, so hiding starts one past it.
        for (int DisableNumber = iconIndex + 1; DisableNumber < Figure; ++DisableNumber)
        {
            NumberSprites[DisableNumber].enabled = false;
        }

		Centering();
	}
}
