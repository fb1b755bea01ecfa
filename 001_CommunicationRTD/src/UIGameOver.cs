/*
 * For RTD quests sets the x offsets of the game-over sprites, then calls End; DvG goes straight to
 * End.
 */
using UnityEngine;

public class UIGameOver : QuestUISimple
{
	public UIAlignedSprite[] m_Sprites;

	public void Setup(GlobalDefines.E_QUEST_SYSTEM_TYPE qsType)
	{
		switch (qsType)
		{
			case GlobalDefines.E_QUEST_SYSTEM_TYPE.RTD:
			{
				int spriteNumber = m_Sprites.Length;
				for (int spriteIndex = 0; spriteIndex < spriteNumber; spriteIndex++)
				{
					// Sprites take their index as offset, except entries 6 and 7, when present,
					// which get 3 and 6.
					m_Sprites[spriteIndex].Offset = new Vector2(spriteIndex, 0);
				}
				if (spriteNumber > 6)
				{
					m_Sprites[6].Offset = new Vector2(3, 0);
				}
				if (spriteNumber > 7)
				{
					m_Sprites[7].Offset = new Vector2(6, 0);
				}
			}
			break;
		case GlobalDefines.E_QUEST_SYSTEM_TYPE.DvG:
			break;
		}
		End();
	}

	protected override void Start()
	{
		base.Start();
	}
}
