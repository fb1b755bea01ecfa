namespace ServerDataDefine
{
	/// <summary>
	/// Colour number of a map event (MapEventMaster.icon_type), the same numbers UIMapEventIcon
	/// colours by.
	/// </summary>
	public enum PeriodColorId
	{
		blue	= 1,
		yellow	= 2,
		red		= 3,
	}
}
