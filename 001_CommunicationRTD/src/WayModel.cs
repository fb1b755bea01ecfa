/*
 * Records a way model's grid cell, type and reference count for WayModelManager.
 */
using UnityEngine;

public class WayModel : MonoBehaviour
{
	[HideInInspector] public int		CellIndexX;						// セルＸ
	[HideInInspector] public int		CellIndexY;						// セルＹ
	[HideInInspector] public PanelWay.WayType	WayType;				// タイプ
	[HideInInspector] public int		RefCount;						// 参照カウント

	public void Init(PanelWay.WayType wayType, int cellx, int celly, bool boss)
	{
		WayType = wayType;
		CellIndexX = cellx;
		CellIndexY = celly;

		// Starts at 1; the manager destroys the model once this drops to 0.
		RefCount = 1;
	}
}
