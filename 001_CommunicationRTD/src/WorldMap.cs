using UnityEngine;

/// <summary>
/// What the map icons report when touched: the icon's object, what kind of icon it is and the id
/// it stands for (a field id, an area id, the field an area moves to, or a map event id).
/// </summary>
public class WorldMap
{
	public enum eIconEventType
	{
		TOUCH_FIELDICON = 0,	// 世界地図のフィールド: id はフィールドID
		TOUCH_AREAICON,			// フィールド上の開いたエリア: id はエリアID
		TOUCH_LOCKICON,			// まだ開いていないエリア: id はエリアID
		TOUCH_MOVEICON,			// 別のフィールドへ移るエリア: id は移動先のフィールドID
		TOUCH_MAPEVENTICON,		// マップイベント: id はマップイベントID
	}

	/// <summary>
	/// Returns true when the screen took the touch; the icon then plays its touch animation.
	/// </summary>
	public delegate bool TouchIconEvent(GameObject touchObject, eIconEventType type, uint id);
}
