/*
 * Sets a renderer's sortingOrder from a fixed table keyed by the eYTSortingLayer chosen in the
 * Inspector, so prefab parts stack from the background (-600) up to the film (200). Start applies
 * the base value, while the setters let callers shift it by an offset or override it. The static
 * overload looks up the order for any layer.
 */
using UnityEngine;

public class YTSort : MonoBehaviour
{
	//-----------------------------------------------------------------
	// プレハブ中で使用しているレイヤーID
	//-----------------------------------------------------------------
	public enum eYTSortingLayer
	{
		BACKGROUND,
		WEATHER,
		TREE_GROUND,
		FRUIT,
		EFFECT_MIDDLE,
		CHIBISHIRO,
		EFFECT_FRONT,
		FILM,
	}


	//演出レイヤーに基づいて変更しない場合は、これを入力します
	[SerializeField]
	private eYTSortingLayer m_SortingLayer;

	//演出レイヤーと並び順
	private static int[] SortingOrderTable = new int[]
	{
		-600,		//背景
		-500,		//天気
		-400,		//木地面
		-300,		//実
		-200,		//エフェクト中
		-100,		//ちびしろ
		100,		//エフェクト前
		200,		//膜
	};

	/// <summary>
	/// フレームが更新される前に呼び出されるスクリプト実行開始時
	/// </summary>
	private void Start()
	{
		if (null != renderer)
		{
			renderer.sortingOrder = GetSortingOrder();
		}
	}

	/// <summary>
	/// 並び順取得
	/// </summary>
	/// <returns>演出が使われるレイヤーによって順序</returns>
	public int GetSortingOrder()
	{
		return SortingOrderTable[(int)m_SortingLayer];
	}

	/// <summary>
	/// レイヤーの並び順にオフセットを加えて設定します
	/// </summary>
	public void SetSortingOrderOffset(int order_offset)
	{
		if (null != renderer)
		{
			// Example: EFFECT_FRONT with offset 5 gives 100 + 5 = 105.
			renderer.sortingOrder = GetSortingOrder() + order_offset;
		}
	}

	/// <summary>
	/// ソートオーダーを設定します
	/// </summary>
	public void SetSortingOrder(int order)
	{
		if (null != renderer)
		{
			renderer.sortingOrder = order;
		}
	}

	//-----------------------------------------------------------------
	// Public
	//-----------------------------------------------------------------
	/// <summary>
	/// レイヤーに応じた並び順取得
	/// </summary>
	/// <returns>演出が使われるレイヤーによって順序</returns>
	public static int GetSortingOrder(eYTSortingLayer layer)
	{
		int index = (int)layer;
		// Out-of-range values, such as a cast 8 or -1, fall back to index 0, the background order
		// of -600.
		if (index < 0 || SortingOrderTable.Length <= index)
		{
			index = 0;
		}

		return SortingOrderTable[index];
	}
}
