/*
 * Unpacks one packed integer into a cell's attribute, enemy unit ID and treasure ID; Clear and
 * Copy reset or overwrite that state.
 */
using System;

public struct LevelCellData
{
    public LevelCellData.AttributeType Attribute;

    public int EnemyUnitID;

    public int TreasureID;

    public LevelCellData(int dat)
    {
        // Bits 5 to 7 give an index from 0 to 7, where 0 means no attribute.
        int attributeIndex = 7 & dat >> 5;
        if (attributeIndex > 0)
        {
            // The index is shifted down by one before Util.GET_BIT, and the result is cast to the
            // enum.
            this.Attribute = (LevelCellData.AttributeType)((byte)Util.GET_BIT(attributeIndex - 1));
        }
        else
        {
            this.Attribute = LevelCellData.AttributeType.AttributeTypeNone;
        }
        int contentIndex = 31 & dat;
        // The low five bits hold 0 to 31: 24 to 31 become treasure IDs 1 to 8 (dat 58 gives 26, so
        // TreasureID 3), lower values are enemy IDs.
        if (contentIndex >= 24)
        {
            this.TreasureID = contentIndex - 23;
            this.EnemyUnitID = 0;
        }
        else
        {
            this.EnemyUnitID = contentIndex;
            this.TreasureID = 0;
        }
    }

    public void Clear()
    {
        this.Attribute = LevelCellData.AttributeType.AttributeTypeNone;
        this.EnemyUnitID = 0;
        this.TreasureID = 0;
    }

    public void Copy(LevelCellData celldata)
    {
        // Struct assignment overwrites all three fields together.
        this = celldata;
    }

    public enum AttributeType : byte
    {
        AttributeTypeNone,
        AttributeTypeLight,
        AttributeTypeDark,
        AttributeTypeFire = 4,
        AttributeTypeWater = 8,
        AttributeTypeBossStart = 16,
        AttributeTypeBoss = 32,
        AttributeTypeCharacterMask = 15,
        AttributeTypeCharacterMaskBit = 4
    }
}
