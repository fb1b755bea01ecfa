using UnityEngine;

/// <summary>
/// Fades a unit's book and class icons in from partial alpha and tints the class icon by the unit's
/// element.
/// </summary>
public class UIBook : MonoBehaviour
{
	public UISprite					m_Class;
	public UISprite					m_Book;
	public ParticleSystem[]			BookEffects;

	private Color					m_ClassColor = Color.white;
	private Color					m_BookColor = Color.white;
	private float					SpeedAlpha = 1.2f;

	public void UnLoad()
	{
		m_Class		= null;
		m_Book		= null;
		BookEffects	= null;
		Destroy (this.gameObject);
	}

	/// <summary>
	/// Both icons start at alpha 0.3, and Update raises them to 1. InitSprite may come before or
	/// after this; it keeps the class alpha.
	/// </summary>
	public void Init()
	{
		m_ClassColor.a	= 0.3f;
		m_BookColor.a	= 0.3f;

		m_Class.color	= m_ClassColor;
		m_Book.color	= m_BookColor;

		// Only z is forced to 1; the x and y scale set on the object are kept.
		var scale = this.gameObject.transform.localScale;
		scale.z = 1.0f;
		this.gameObject.transform.localScale = scale;
	}

	// Update is called once per frame
	void Update()
	{
		// Only the class alpha is checked, so the book alpha rises only while the class alpha is
		// below 1. At 1.2 per second, 0.3 reaches 1 in about 0.58 s.
		if (	m_ClassColor.a < 1.0f
			)
		{
			m_ClassColor.a = Mathf.Clamp (m_ClassColor.a + Time.deltaTime * SpeedAlpha, 0.0f, 1.0f);
			m_BookColor.a = Mathf.Clamp (m_BookColor.a + Time.deltaTime * SpeedAlpha, 0.0f, 1.0f);

			m_Class.color	= m_ClassColor;
			m_Book.color	= m_BookColor;
		}
	}

	/// <summary>
	/// Category values other than 1 to 6 and style values other than 1 to 4 keep the sprite name
	/// already set.
	/// </summary>
	public void InitSprite(MasterDataRTD.UnitMaster unitMaster)
	{
		switch (unitMaster.category)
		{
		case 1:
			m_Book.spriteName		= "book_01";
			break;
		case 2:
			m_Book.spriteName		= "book_02";
			break;
		case 3:
			m_Book.spriteName		= "book_03";
			break;
		case 4:
			m_Book.spriteName		= "book_04";
			break;
		case 5:
			m_Book.spriteName		= "book_05";
			break;
		case 6:
			m_Book.spriteName		= "book_06";
			break;

		default:
			break;
		}

		switch (unitMaster.style)
		{
		case 1:
			m_Class.spriteName		= "book_class_kn";
			break;
		case 2:
			m_Class.spriteName		= "book_class_la";
			break;
		case 3:
			m_Class.spriteName		= "book_class_ar";
			break;
		case 4:
			m_Class.spriteName		= "book_class_wz";
			break;

		default:
			break;
		}

		switch (unitMaster.attribute)
		{
		case (int)eElementAttribute.NON:
			m_Class.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			break;
		case (int)eElementAttribute.FIRE:
			m_Class.color = new Color(1.0f, 0.564f, 0.564f, 1.0f);
			break;
		case (int)eElementAttribute.WATER:
			m_Class.color = new Color(0.568f, 0.780f, 1.0f, 1.0f);
			break;
		case (int)eElementAttribute.WIND:
			m_Class.color = new Color(1.0f, 0.93f, 0.0f, 1.0f);
			break;
		case (int)eElementAttribute.HIKARI:
			m_Class.color = new Color(0.788f, 0.564f, 1.0f, 1.0f);
			break;
		default:
			m_Class.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			break;
		}

		// The stored class colour takes the element tint but keeps its current alpha, so Update
		// continues to fade both icons in after this call.
		float alpha = m_ClassColor.a;
		m_ClassColor = m_Class.color;
		m_ClassColor.a = alpha;
		m_Class.color = m_ClassColor;
	}
}
