/// <summary>
/// Plain holder of a calendar date as three separate integers: year, month and day.
/// </summary>
public class SaveBonusTime
{
	public int m_Year;
	public int m_Month;
	public int m_Day;
}
