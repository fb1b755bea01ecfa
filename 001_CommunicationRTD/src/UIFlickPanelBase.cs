using UnityEngine;

/// <summary>
/// A row of pages the player flicks through sideways. m_PageMax pages are shown with the few page
/// objects of m_Page used as a ring: m_PageIndex is the page shown and m_FocusPageID the object
/// showing it, with the page before it on the object before (wrapping) and the page after it on
/// the object after. A subclass fills the objects in FocusPageUpdate whenever the page changes.
/// A drag on the touch area longer than m_FlickLength turns the page; input is taken only after
/// FunctionActive and while the component is enabled.
/// </summary>
public class UIFlickPanelBase : MonoBehaviour
{
	[SerializeField]
	protected GameObject[] m_Page;

	[SerializeField]
	protected BoxCollider m_TouchArea;

	[SerializeField]
	protected float m_PageWidth = 640f;

	[SerializeField]
	protected float m_FlickLength = 60f;

	[SerializeField]
	protected float m_SlideTime = 0.2f;

	protected int m_PageIndex;

	protected int m_PageMax;

	protected int m_FocusPageID;

	/// <summary>True while flicks are taken.</summary>
	public bool enableInput;

	private bool m_Pressed;

	private float m_DragX;

	private bool m_Sliding;

	private float m_SlideStart;

	private float m_SlideTimer;

	/// <summary>
	/// Back to the first page with input off.
	/// </summary>
	public virtual void Init()
	{
		m_PageIndex = 0;
		m_PageMax = 0;
		m_FocusPageID = 0;
		enableInput = false;
		m_Pressed = false;
		m_DragX = 0f;
		m_Sliding = false;
		LayoutPages(0f);
	}

	/// <summary>
	/// Shows pageMax pages starting at pageIndex, input off until FunctionActive.
	/// </summary>
	public void PageIN(int pageIndex, int pageMax)
	{
		m_PageMax = (pageMax < 0) ? 0 : pageMax;
		m_PageIndex = Mathf.Clamp(pageIndex, 0, (m_PageMax > 0) ? m_PageMax - 1 : 0);
		enableInput = false;
		m_Pressed = false;
		m_DragX = 0f;
		m_Sliding = false;
		if (m_Page != null)
		{
			if (m_FocusPageID < 0 || m_FocusPageID >= m_Page.Length)
			{
				m_FocusPageID = 0;
			}
			for (int i = 0; i < m_Page.Length; i++)
			{
				if (m_Page[i] != null)
				{
					m_Page[i].SetActive(true);
				}
			}
		}
		LayoutPages(0f);
		FocusPageUpdate();
	}

	/// <summary>
	/// Hides the pages and stops taking input.
	/// </summary>
	public void PageOUT()
	{
		enableInput = false;
		m_Pressed = false;
		m_Sliding = false;
		if (m_Page != null)
		{
			for (int i = 0; i < m_Page.Length; i++)
			{
				if (m_Page[i] != null)
				{
					m_Page[i].SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Starts taking flicks.
	/// </summary>
	public void FunctionActive()
	{
		enableInput = true;
	}

	/// <summary>
	/// Fills the page objects for m_PageIndex at m_FocusPageID and its neighbours.
	/// </summary>
	public virtual void FocusPageUpdate()
	{
	}

	/// <summary>
	/// Called after a flick moved to another page (after FocusPageUpdate).
	/// </summary>
	protected virtual void OnPageChanged()
	{
	}

	protected virtual void Update()
	{
		if (!m_Sliding)
		{
			return;
		}
		m_SlideTimer += Time.deltaTime;
		if (m_SlideTime <= m_SlideTimer)
		{
			m_Sliding = false;
			LayoutPages(0f);
		}
		else
		{
			LayoutPages(Mathf.Lerp(m_SlideStart, 0f, m_SlideTimer / m_SlideTime));
		}
	}

	//! タッチ開始・終了(NGUIのイベント).
	public void OnPress(bool pressed)
	{
		if (pressed)
		{
			if (!enabled || !enableInput || m_Sliding)
			{
				return;
			}
			m_Pressed = true;
			m_DragX = 0f;
			return;
		}
		if (!m_Pressed)
		{
			return;
		}
		m_Pressed = false;
		if (m_DragX <= -m_FlickLength && m_PageIndex < m_PageMax - 1)
		{
			ChangePage(1);
		}
		else if (m_DragX >= m_FlickLength && 0 < m_PageIndex)
		{
			ChangePage(-1);
		}
		else
		{
			StartSlide(m_DragX);
		}
		m_DragX = 0f;
	}

	//! ドラッグ(NGUIのイベント).
	public void OnDrag(Vector2 delta)
	{
		if (!m_Pressed || !enabled || !enableInput)
		{
			return;
		}
		m_DragX += delta.x;
		LayoutPages(m_DragX);
	}

	private void ChangePage(int dir)
	{
		m_PageIndex += dir;
		int pageNum = (m_Page == null) ? 0 : m_Page.Length;
		if (pageNum > 0)
		{
			m_FocusPageID = (m_FocusPageID + dir + pageNum) % pageNum;
		}
		// The new page slides in from where the drag left the old one.
		StartSlide(m_DragX + (float)dir * m_PageWidth);
		FocusPageUpdate();
		OnPageChanged();
	}

	private void StartSlide(float offset)
	{
		m_SlideStart = offset;
		m_SlideTimer = 0f;
		m_Sliding = true;
		LayoutPages(offset);
	}

	/// <summary>
	/// Puts the focus object at offset and its neighbours one page width to either side.
	/// </summary>
	private void LayoutPages(float offset)
	{
		if (m_Page == null || m_Page.Length == 0)
		{
			return;
		}
		int pageNum = m_Page.Length;
		for (int i = 0; i < pageNum; i++)
		{
			if (m_Page[i] == null)
			{
				continue;
			}
			int rel = (i - m_FocusPageID + pageNum) % pageNum;
			if (rel > pageNum / 2)
			{
				rel -= pageNum;
			}
			Vector3 pos = m_Page[i].transform.localPosition;
			pos.x = (float)rel * m_PageWidth + offset;
			m_Page[i].transform.localPosition = pos;
		}
	}
}
