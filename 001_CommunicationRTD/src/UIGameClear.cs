/*
 * For RTD quests sets the x offsets of the clear-text sprites, then calls End; DvG goes straight
 * to End.
 */
using UnityEngine;

public class UIGameClear : QuestUISimple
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
					// Each sprite first takes its index as offset; entries 7, 8 and 9, when
					// present, are then set to 4, 2 and 7.
					m_Sprites[spriteIndex].Offset = new Vector2(spriteIndex, 0);
				}
				if (spriteNumber > 7)
				{
					m_Sprites[7].Offset = new Vector2(4, 0);
				}
				if (spriteNumber > 8)
				{
					m_Sprites[8].Offset = new Vector2(2, 0);
				}
				if (spriteNumber > 9)
				{
					m_Sprites[9].Offset = new Vector2(7, 0);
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
