using UnityEngine;

/// <summary>
/// The event icon shared by the world map and the field map: touching it opens the list of event
/// quests. It shows only while an event quest is open. The maps and their screens drive it through
/// the static calls, which do nothing while no instance exists.
/// </summary>
public class UIEventFieldIcon : MonoBehaviour
{
	private static UIEventFieldIcon m_This;

	[SerializeField]
	private UISprite[] m_Sprites;

	[SerializeField]
	private BoxCollider m_TouchCollision;

	[SerializeField]
	private Animation m_IconAnim;

	[SerializeField]
	private string m_TouchAnimName = "wm_icon_touch";

	private WorldMap.TouchIconEvent m_EventFunction;

	private bool m_IsVisible = true;

	private bool m_Collision = false;

	private void Awake()
	{
		UIEventFieldIcon.m_This = this;
		if (null == this.m_TouchCollision)
		{
			this.m_TouchCollision = base.GetComponent<BoxCollider>();
		}
	}

	private void OnDestroy()
	{
		if (UIEventFieldIcon.m_This == this)
		{
			UIEventFieldIcon.m_This = null;
		}
		this.m_EventFunction = null;
	}

	private void Start()
	{
		this._SetVisible(false);
	}

	private void _SetVisible(bool enable)
	{
		this.m_IsVisible = enable && UtilQuest.GetOpenCategory(UtilQuest.DIVISION_EVENT);
		if (this.m_Sprites != null)
		{
			for (int i = 0; i < this.m_Sprites.Length; i++)
			{
				if (null != this.m_Sprites[i])
				{
					this.m_Sprites[i].enabled = this.m_IsVisible;
				}
			}
		}
		this.UpdateCollision();
	}

	private void UpdateCollision()
	{
		if (null != this.m_TouchCollision)
		{
			this.m_TouchCollision.enabled = this.m_IsVisible && this.m_Collision;
		}
	}

	//! クリックイベント.
	private void OnClick()
	{
		if (!this.m_IsVisible || !this.m_Collision || null == this.m_EventFunction)
		{
			return;
		}
		bool ret = this.m_EventFunction(base.gameObject, WorldMap.eIconEventType.TOUCH_FIELDICON, 0u);
		if (ret && null != this.m_IconAnim && !string.IsNullOrEmpty(this.m_TouchAnimName))
		{
			this.m_IconAnim.Play(this.m_TouchAnimName);
		}
	}

	/// <summary>
	/// The screen to tell of a touch; null for none.
	/// </summary>
	public static void SetFunction(WorldMap.TouchIconEvent func)
	{
		if (null != UIEventFieldIcon.m_This)
		{
			UIEventFieldIcon.m_This.m_EventFunction = func;
		}
	}

	/// <summary>
	/// Whether the icon takes touches (it takes none while hidden).
	/// </summary>
	public static void SetCollision(bool enable)
	{
		if (null != UIEventFieldIcon.m_This)
		{
			UIEventFieldIcon.m_This.m_Collision = enable;
			UIEventFieldIcon.m_This.UpdateCollision();
		}
	}

	/// <summary>
	/// Shows the icon when enable is set and an event quest is open; hides it otherwise.
	/// </summary>
	public static void SetVisible(bool enable)
	{
		if (null != UIEventFieldIcon.m_This)
		{
			UIEventFieldIcon.m_This._SetVisible(enable);
		}
	}
}
