/*
 * Places a label at a stored default position, scale and pivot plus an offset. Offsets and pivots
 * are kept per language, but the properties and the Update methods read and write only the EN set.
 * Callers record defaults with the Setup methods, then call UpdatePos, UpdateScale or UpdatePivot
 * to apply them.
 */
using UnityEngine;

public class UILabelOffset : MonoBehaviour
{
	[HideInInspector]
	public bool mb_InitParam = false;

	[SerializeField]
	private Vector2 m_DefaultPos;
	[SerializeField]
	private Vector3 m_DefaultScale;
	public Vector2 defaultPos { get{ return m_DefaultPos; } }
	public Vector3 defaultScale { get{ return m_DefaultScale; } }

	[HideInInspector]
	public Vector2 m_OffsetJP = new Vector2(0f, 0f);
	[HideInInspector]
	public Vector3 m_OffsetScale_JP = new Vector3(0f, 0f, 0f);
	[HideInInspector]
	public UIWidget.Pivot m_Pivot_JP;

	[HideInInspector]
	public Vector2 m_OffsetEN = new Vector2(0f, 0f);
	[HideInInspector]
	public Vector3 m_OffsetScale_EN = new Vector3(0f, 0f, 0f);
	[HideInInspector]
	public UIWidget.Pivot m_Pivot_EN;

	[HideInInspector]
	public Vector2 m_OffsetKR = new Vector2(0f, 0f);
	[HideInInspector]
	public Vector3 m_OffsetScale_KR = new Vector3(0f, 0f, 0f);
	[HideInInspector]
	public UIWidget.Pivot m_Pivot_KR;

	[HideInInspector]
	public Vector2 m_OffsetTW = new Vector2(0f, 0f);
	[HideInInspector]
	public Vector3 m_OffsetScale_TW = new Vector3(0f, 0f, 0f);
	[HideInInspector]
	public UIWidget.Pivot m_Pivot_TW;


	/// <summary>
	/// Reads and writes only the EN offset; the other language offsets stay as they are.
	/// </summary>
	public Vector2 offsetPos
	{
		get{
			Vector2 tempOffset = Vector2.zero;
			tempOffset = m_OffsetEN;
			return tempOffset;
		}
		set
		{ 
			m_OffsetEN = value;
		}
	}

	public Vector3 offsetScale
	{
		get{
			Vector3 tempOffset = Vector3.zero;
			tempOffset = m_OffsetScale_EN;
			return tempOffset;
		}
		set{
			m_OffsetScale_EN = value;
		}
	}

	public UIWidget.Pivot pivot
	{
		get{
			UIWidget.Pivot tempPivot = m_Pivot_EN;
			return tempPivot;
		}
		set{
			m_Pivot_EN = value;
		}
	}


	void Awake()
	{
	}


	public void SetupDefaultPos(float x, float y)
	{
		Debug.LogWarning("Check!!!");
		m_DefaultPos.x = x;
		m_DefaultPos.y = y;
	}
	public void SetupDefaultPos(Vector2 pos)
	{
		m_DefaultPos = pos;
	}

	public void SetupDefaultScale(Vector3 scale)
	{
		m_DefaultScale = scale;
	}

	/// <summary>
	/// Copies one pivot into all four language slots.
	/// </summary>
	public void SetupDefaultPivot(UIWidget.Pivot pivot)
	{
		m_Pivot_JP = pivot;
		m_Pivot_KR = pivot;
		m_Pivot_TW = pivot;
		m_Pivot_EN = pivot;
	}


	/// <summary>
	/// Only x and y change and z is kept, so default (10, 5) with offset (2, -1) gives (12, 4).
	/// </summary>
	public void UpdatePos()
	{
		Vector2 offset = m_OffsetEN;

		Vector3 tempPos = transform.localPosition;
		tempPos.x = m_DefaultPos.x + offset.x;
		tempPos.y = m_DefaultPos.y + offset.y;
		transform.localPosition = tempPos;
	}


	/// <summary>
	/// Each axis is default plus offset, so default (1, 1, 1) with offset (0.2, 0, 0) gives (1.2,
	/// 1, 1).
	/// </summary>
	public void UpdateScale()
	{
		Vector3 offset = m_OffsetScale_EN;

		Vector3 tempScale = gameObject.transform.localScale;
		tempScale.x = m_DefaultScale.x + offset.x;
		tempScale.y = m_DefaultScale.y + offset.y;
		tempScale.z = m_DefaultScale.z + offset.z;
		
		gameObject.transform.localScale = tempScale;
	}

	/// <summary>
	/// Does nothing without a UILabel on this object; otherwise logs the old and new pivot and
	/// assigns the EN pivot.
	/// </summary>
	public void UpdatePivot()
	{
		UILabel label = GetComponent<UILabel>();
		if(label != null)
		{
			UIWidget.Pivot pivot = m_Pivot_EN;
			
			Debug.Log(">CurPivot : " + label.pivot.ToString());
			Debug.Log(">EN_Pivot : " + pivot.ToString());
			label.pivot = pivot;
		}
	}
}
