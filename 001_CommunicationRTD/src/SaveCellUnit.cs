/// <summary>
/// Plain record of one cell's unit: its type, id, level and X/Y position, all stored as integers.
/// </summary>
public class SaveCellUnit
{
	public int m_UnitType;
	public int m_UnitID;
	public int m_UnitLevel;
	public int m_UnitPosX;
	public int m_UnitPosY;
}
