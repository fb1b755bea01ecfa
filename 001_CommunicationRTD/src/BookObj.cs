/*
 * Sets a book's look from a unit master through UIBook and shows or hides the whole book. The
 * class sprite stays off on a book with no unit, whether the unit is set before or after a
 * visibility change, since both paths check m_HasUnit and m_Visible.
 */
using UnityEngine;

/// <summary>
/// 手に入れたユニットの本(開く前の姿)。UIBook でユニットの種類・クラス・属性の見た目にする。
/// ユニットが無い(null)ときはクラスの無い本になる。isVisible で本の表示を切り替える。
/// </summary>
public class BookObj : MonoBehaviour
{
	[SerializeField]
	protected UIBook m_Book;			// 本の見た目

	private bool m_Visible = true;
	private bool m_HasUnit;				// ユニットのある本か

	/// <summary>
	/// 本を表示するか(配下の描画を切り替える)
	/// </summary>
	public bool isVisible
	{
		get { return m_Visible; }
		set
		{
			m_Visible = value;
			// The true argument includes inactive children, so parts that are switched off still
			// get the flag and come back right when shown.
			Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
			for (int i = 0; i < renderers.Length; ++i)
			{
				renderers[i].enabled = value;
			}
			UIWidget[] widgets = GetComponentsInChildren<UIWidget>(true);
			for (int i = 0; i < widgets.Length; ++i)
			{
				widgets[i].enabled = value;
			}
			if (value && null != m_Book && null != m_Book.m_Class && !m_HasUnit)
			{
				// ユニットの無い本はクラスを出さない
				m_Book.m_Class.enabled = false;
			}
		}
	}

	/// <summary>
	/// ユニットに合わせた本にする
	/// </summary>
	/// <param name="master">ユニット(無ければnull)</param>
	public void SetUnitData(MasterDataRTD.UnitMaster master)
	{
		m_HasUnit = (null != master);
		if (null == m_Book)
		{
			return;
		}
		if (null != master)
		{
			m_Book.InitSprite(master);
		}
		if (null != m_Book.m_Class)
		{
			m_Book.m_Class.enabled = m_HasUnit && m_Visible;
		}
	}
}
