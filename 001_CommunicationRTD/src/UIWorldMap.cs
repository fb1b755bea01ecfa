/*
 * Static calls reach the one live instance, which builds a field icon for each of a world's open
 * fields, shows or hides the whole map with its animations, particles, background and sprites, and
 * runs two timed tweens in Update. Zoom in and zoom out scale and move the root object linearly
 * over ZOOM_TIME. The icon fade moves the alpha of every used icon linearly over ICON_ALPHA_TIME.
 * Setup has to run before the icon calls do anything, because m_UseIconNum is 0 until then.
 * IsPlaying lets callers wait until the zoom, the fade and each icon's own animation have ended.
 */
using UnityEngine;

/// <summary>
/// Single-instance world map screen: the map of one world with an icon for each of its open
/// fields. Like UIFieldMap, a static reference set in Awake lets the static calls reach the live
/// instance, and each call does nothing while there is none.
/// </summary>
public class UIWorldMap : MonoBehaviour
{
	/// <summary>
	/// Resting local position of the root object: zoom in starts from it, zoom out heads back to
	/// it, and ResetZoom snaps to it.
	/// </summary>
	private readonly Vector3 POS_DEFAULT = Vector3.zero;

	/// <summary>
	/// Awake sets this field. OnDestroy clears it only while it still points at this instance, so
	/// destroying an older instance does not drop a newer one.
	/// </summary>
	private static UIWorldMap m_This;

	/// <summary>
	/// Parent of the field icons (see _Setup). The zoom scales and moves this object, so everything
	/// under it moves together.
	/// </summary>
	[SerializeField]
	private GameObject m_RootObject;

	/// <summary>
	/// Template copied by UIUtil.ExtensionComponentBuffer to grow m_FieldIcons. Each copy starts
	/// under the template's parent and is moved under the root in _Setup.
	/// </summary>
	[SerializeField]
	private GameObject m_FieldIconOriginal;

	[SerializeField]
	private UITexture m_TextureBG;

	[SerializeField]
	private Animation[] m_Animations;

	[SerializeField]
	private ParticleSystem[] m_Particle;

	[SerializeField]
	private UISprite[] m_Sprites;

	[SerializeField]
	private string m_TouchAnimName = "wm_icon_touch";

	[SerializeField]
	private Vector2 m_OffsetExclamation = new Vector2(30f, 40f);

	/// <summary>
	/// Uniform x and y scale of the root at rest; SCALE_ZOOM_IN is the scale when fully zoomed in.
	/// The z scale is always set to 1.
	/// </summary>
	[SerializeField]
	private float SCALE_ZOOM_OUT = 1f;

	[SerializeField]
	private float SCALE_ZOOM_IN = 1.4f;

	[SerializeField]
	private float ZOOM_TIME = 0.3f;

	/// <summary>
	/// Share of the target offset that the root moves by. At 1 the root moves by the whole negative
	/// of the target; at 0 it stays at POS_DEFAULT.
	/// </summary>
	[SerializeField]
	private float ZOOM_POS_RATIO = 1f;

	[SerializeField]
	private float ICON_ALPHA_TIME = 0.5f;

	[SerializeField]
	private float ICON_IN_INTERVAL = 0.1f;

	private uint m_WorldID;

	/// <summary>
	/// Tells whether m_WorldID holds a built world, so world id 0 is not mistaken for an already
	/// built world on the first Setup.
	/// </summary>
	private bool m_HasWorld;

	/// <summary>
	/// Starts true so that the _SetVisible(false) call in Start passes the no-change check and
	/// really hides everything.
	/// </summary>
	private bool m_IsVisible = true;

	private UIFieldIcon[] m_FieldIcons;

	/// <summary>
	/// Number of leading entries of m_FieldIcons that the current world uses. The buffer can be
	/// longer; entries past this count are hidden, not destroyed.
	/// </summary>
	private int m_UseIconNum;

	private Vector3 m_ScaleStart;

	private Vector3 m_ScaleEnd;

	private Vector3 m_PosStart;

	private Vector3 m_PosEnd;

	private float m_ZoomTime;

	private bool m_IsPlayingZoom;

	private float m_AlphaStart;

	private float m_AlphaEnd;

	private float m_AlphaTime;

	private bool m_IsPlayingAlpha;

	private void Awake()
	{
		UIWorldMap.m_This = this;
	}

	private void OnDestroy()
	{
		if (UIWorldMap.m_This == this)
		{
			UIWorldMap.m_This = null;
		}
		// Destroys every icon copy, used or spare, and empties the buffer.
		int num = (this.m_FieldIcons == null) ? 0 : this.m_FieldIcons.Length;
		for (int i = 0; i < num; i++)
		{
			if (null != this.m_FieldIcons[i])
			{
				UnityEngine.Object.Destroy(this.m_FieldIcons[i].gameObject);
			}
			this.m_FieldIcons[i] = null;
		}
		this.m_FieldIcons = null;
		this.m_UseIconNum = 0;
	}

	private void Start()
	{
		this.m_IsPlayingZoom = false;
		this.m_IsPlayingAlpha = false;
		// The map starts hidden and appears only after a SetVisible(true) call.
		this._SetVisible(false);
	}

	private void Update()
	{
		if (this.m_IsPlayingZoom)
		{
			this.m_ZoomTime += Time.deltaTime;
			// When the time reaches ZOOM_TIME the exact end values are set, so the tween finishes
			// precisely on its target.
			if (this.ZOOM_TIME <= this.m_ZoomTime)
			{
				this.m_RootObject.transform.localScale = this.m_ScaleEnd;
				this.m_RootObject.transform.localPosition = this.m_PosEnd;
				this.m_IsPlayingZoom = false;
			}
			else
			{
				// Linear tween. With ZOOM_TIME 0.3, at 0.15 seconds the rate is 0.5: halfway
				// between the start and end scale and position.
				float rate = this.m_ZoomTime / this.ZOOM_TIME;
				this.m_RootObject.transform.localScale = this.m_ScaleStart + (this.m_ScaleEnd - this.m_ScaleStart) * rate;
				Vector3 localPosition = this.m_PosStart + (this.m_PosEnd - this.m_PosStart) * rate;
				// z is held at 0 while the tween runs.
				localPosition.z = 0f;
				this.m_RootObject.transform.localPosition = localPosition;
			}
		}
		if (this.m_IsPlayingAlpha)
		{
			this.m_AlphaTime += Time.deltaTime;
			if (this.ICON_ALPHA_TIME <= this.m_AlphaTime)
			{
				this.SetAlpha(this.m_AlphaEnd);
				this.m_IsPlayingAlpha = false;
			}
			else
			{
				// With ICON_ALPHA_TIME 0.5, a fade in that has run 0.25 seconds sets alpha 0.5.
				float rate = this.m_AlphaTime / this.ICON_ALPHA_TIME;
				this.SetAlpha(this.m_AlphaStart + (this.m_AlphaEnd - this.m_AlphaStart) * rate);
			}
		}
	}

	/// <summary>
	/// Shows the world: one icon per open field of it (UtilQuest.m_ActiveFieldList), placed by the
	/// field's icon position. The same world again without forceUpdate only refreshes the icons'
	/// callbacks and marks.
	/// </summary>
	private void _Setup(uint worldID, WorldMap.TouchIconEvent funcField, bool forceUpdate)
	{
		// The same world without force keeps the icon layout and does not reload the background
		// texture.
		if (!forceUpdate && this.m_HasWorld && worldID == this.m_WorldID)
		{
			for (int i = 0; i < this.m_UseIconNum; i++)
			{
				this.m_FieldIcons[i].SetFunction(funcField);
				this.m_FieldIcons[i].UpdateStatusIcon();
			}
			return;
		}
		this.m_WorldID = worldID;
		this.m_HasWorld = true;

		// Collects this world's open fields in the order of UtilQuest.m_ActiveFieldList; icon i
		// shows field i.
		System.Collections.Generic.List<MasterDataRTD.QuestFieldMaster> fieldList = new System.Collections.Generic.List<MasterDataRTD.QuestFieldMaster>(10);
		for (int i = 0; i < UtilQuest.m_ActiveFieldList.Count; i++)
		{
			MasterDataRTD.QuestFieldMaster field = UtilQuest.m_ActiveFieldList[i].master;
			if (field != null && field.parent_world_id == worldID)
			{
				fieldList.Add(field);
			}
		}
		int count = fieldList.Count;
		// The buffer only grows. A world with fewer fields leaves spare icons, and the loop below
		// hides them.
		UIUtil.ExtensionComponentBuffer<UIFieldIcon>(ref this.m_FieldIcons, this.m_FieldIconOriginal, count);
		this.m_UseIconNum = count;
		// Worked out once per build. While the tutorial is at QUEST_FINAL_INST, MainMenu gets the
		// transform of the icon of its first field.
		bool tutorial = MainMenu.Instance != null && MainMenu.curTutoFlow_New == GlobalDefines.E_TUTO_NEW_500.QUEST_FINAL_INST;
		int loopNum = (this.m_FieldIcons == null) ? 0 : this.m_FieldIcons.Length;
		for (int i = 0; i < loopNum; i++)
		{
			UIFieldIcon icon = this.m_FieldIcons[i];
			if (null == icon)
			{
				continue;
			}
			if (i >= count)
			{
				icon.SetVisible(false);
				continue;
			}
			MasterDataRTD.QuestFieldMaster field = fieldList[i];
			// For example, index 3 showing field 12 gives the name FieldIcon_03_12.
			icon.gameObject.name = string.Format("FieldIcon_{0:00}_{1}", i, field.id);
			icon.transform.parent = this.m_RootObject.transform;
			icon.Setup(field, this.m_TouchAnimName, this.m_OffsetExclamation);
			icon.SetFunction(funcField);
			if (tutorial && (uint)MainMenu.Instance.m_FirstFieldIndex == field.id)
			{
				MainMenu.Instance.m_FirstFieldIconTrans = icon.transform;
			}
			// A hidden map shows its icons later, through _SetVisible, which walks the first
			// m_UseIconNum icons.
			if (this.m_IsVisible)
			{
				icon.SetVisible(true);
			}
		}

		// 背景
		MasterDataRTD.QuestWorldMaster worldMaster = ClientData.GetQuestWorldMaster(worldID);
		if (null != this.m_TextureBG && worldMaster != null)
		{
			// The old texture is taken off the widget before Resources.UnloadAsset, so the widget
			// does not hold it while it is unloaded. If the new load fails, the background stays
			// empty.
			Texture oldTexture = this.m_TextureBG.mainTexture;
			this.m_TextureBG.mainTexture = null;
			if (null != oldTexture)
			{
				Resources.UnloadAsset(oldTexture);
			}
			Texture texture = Resources.Load("Map/" + worldMaster.map_texture) as Texture;
			if (null != texture)
			{
				this.m_TextureBG.mainTexture = texture;
			}
		}
	}

	private void _SetVisible(bool enable)
	{
		// A call with the current state does nothing, so repeated calls do not restart the
		// animations and particles.
		if (enable == this.m_IsVisible)
		{
			return;
		}
		this.m_IsVisible = enable;
		if (this.m_Animations != null)
		{
			for (int i = 0; i < this.m_Animations.Length; i++)
			{
				Animation anim = this.m_Animations[i];
				if (null == anim)
				{
					continue;
				}
				if (enable)
				{
					anim.Play();
				}
				else
				{
					anim.Stop();
				}
			}
		}
		if (this.m_Particle != null)
		{
			for (int i = 0; i < this.m_Particle.Length; i++)
			{
				ParticleSystem particle = this.m_Particle[i];
				if (null == particle)
				{
					continue;
				}
				if (enable)
				{
					particle.Play(true);
				}
				else
				{
					// Particles are stopped and cleared, children included, so none stay on screen
					// while the map is hidden.
					particle.Stop(true);
					particle.Clear(true);
				}
			}
		}
		if (null != this.m_TextureBG)
		{
			this.m_TextureBG.enabled = enable;
		}
		// Only the icons in use are touched; spare icons stay hidden.
		for (int i = 0; i < this.m_UseIconNum; i++)
		{
			this.m_FieldIcons[i].SetVisible(enable);
		}
		if (this.m_Sprites != null)
		{
			for (int i = 0; i < this.m_Sprites.Length; i++)
			{
				if (null != this.m_Sprites[i])
				{
					this.m_Sprites[i].enabled = enable;
				}
			}
		}
		// The event icon is shared with the field map, so hiding the world map leaves it alone
		// while the field map still shows.
		if (enable || !UIFieldMap.IsVisible())
		{
			UIEventFieldIcon.SetVisible(enable);
		}
	}

	private void _PlayZoomIn(Vector3 target)
	{
		this.m_ZoomTime = 0f;
		this.m_IsPlayingZoom = true;
		// Scale and position jump to the start values at once, so a zoom that is still running
		// restarts from rest.
		this.m_ScaleStart = new Vector3(this.SCALE_ZOOM_OUT, this.SCALE_ZOOM_OUT, 1f);
		this.m_ScaleEnd = new Vector3(this.SCALE_ZOOM_IN, this.SCALE_ZOOM_IN, 1f);
		this.m_RootObject.transform.localScale = this.m_ScaleStart;
		// With ZOOM_POS_RATIO 1, a target of (100, 50, 0) gives the end position (-100, -50, 0).
		this.m_PosStart = this.POS_DEFAULT;
		// The root moves against the target so the touched field ends up near the centre.
		this.m_PosEnd = -(this.m_PosStart + (target - this.m_PosStart) * this.ZOOM_POS_RATIO);
		this.m_RootObject.transform.localPosition = this.m_PosStart;
	}

	private void _PlayZoomOut(Vector3 start)
	{
		this.m_ZoomTime = 0f;
		this.m_IsPlayingZoom = true;
		this.m_ScaleStart = new Vector3(this.SCALE_ZOOM_IN, this.SCALE_ZOOM_IN, 1f);
		this.m_ScaleEnd = new Vector3(this.SCALE_ZOOM_OUT, this.SCALE_ZOOM_OUT, 1f);
		this.m_RootObject.transform.localScale = this.m_ScaleStart;
		// The root begins at -start, which is where _PlayZoomIn(start) leaves it when
		// ZOOM_POS_RATIO is 1. With ratio 1 it ends at POS_DEFAULT.
		this.m_PosStart = -start;
		this.m_PosEnd = this.m_PosStart + (this.POS_DEFAULT - this.m_PosStart) * this.ZOOM_POS_RATIO;
		this.m_RootObject.transform.localPosition = this.m_PosStart;
	}

	private void _ResetZoom()
	{
		// Stops only the zoom tween and snaps to the rest scale and position; a running icon fade
		// carries on.
		this.m_IsPlayingZoom = false;
		this.m_RootObject.transform.localScale = new Vector3(this.SCALE_ZOOM_OUT, this.SCALE_ZOOM_OUT, 1f);
		this.m_RootObject.transform.localPosition = this.POS_DEFAULT;
	}

	private void _PlayIconIn()
	{
		// The icons come in one after another.
		for (int i = 0; i < this.m_UseIconNum; i++)
		{
			// Icon i waits i times ICON_IN_INTERVAL. With 0.1, the fourth icon starts 0.3 seconds
			// after the first.
			this.m_FieldIcons[i].PlayInAnim(this.ICON_IN_INTERVAL * (float)i);
		}
	}

	private void _PlayIconAlpha(bool visible)
	{
		// A fade in goes from 0 to 1 and a fade out from 1 to 0. The start alpha is applied at
		// once, so the first frame already shows it.
		this.m_AlphaStart = visible ? 0f : 1f;
		this.m_AlphaEnd = visible ? 1f : 0f;
		this.m_AlphaTime = 0f;
		this.m_IsPlayingAlpha = true;
		this.SetAlpha(this.m_AlphaStart);
	}

	private void SetAlpha(float alpha)
	{
		for (int i = 0; i < this.m_UseIconNum; i++)
		{
			this.m_FieldIcons[i].SetAlpha(alpha);
		}
	}

	private bool _IsPlaying()
	{
		// Busy while either tween runs or while any icon in use reports its own animation playing;
		// spare icons are not checked.
		if (this.m_IsPlayingZoom || this.m_IsPlayingAlpha)
		{
			return true;
		}
		for (int i = 0; i < this.m_UseIconNum; i++)
		{
			if (this.m_FieldIcons[i].IsPlaying())
			{
				return true;
			}
		}
		return false;
	}

	public static void Setup(uint worldID, WorldMap.TouchIconEvent funcField, bool forceUpdate = false)
	{
		if (null != UIWorldMap.m_This)
		{
			UIWorldMap.m_This._Setup(worldID, funcField, forceUpdate);
		}
	}

	/// <summary>
	/// Showing the world map makes it the map the menus return to.
	/// </summary>
	public static void SetVisible(bool enable)
	{
		if (null == UIWorldMap.m_This)
		{
			return;
		}
		if (enable)
		{
			ClientData.m_useLastMapWorld = true;
		}
		UIWorldMap.m_This._SetVisible(enable);
	}

	public static void PlayZoomIn(Vector3 target)
	{
		if (null != UIWorldMap.m_This)
		{
			UIWorldMap.m_This._PlayZoomIn(target);
		}
	}

	public static void PlayZoomOut(Vector3 start)
	{
		if (null != UIWorldMap.m_This)
		{
			UIWorldMap.m_This._PlayZoomOut(start);
		}
	}

	public static void ResetZoom()
	{
		if (null != UIWorldMap.m_This)
		{
			UIWorldMap.m_This._ResetZoom();
		}
	}

	public static void PlayIconIn()
	{
		if (null != UIWorldMap.m_This)
		{
			UIWorldMap.m_This._PlayIconIn();
		}
	}

	public static void PlayIconAlpha(bool visible)
	{
		if (null != UIWorldMap.m_This)
		{
			UIWorldMap.m_This._PlayIconAlpha(visible);
		}
	}

	public static bool IsPlaying()
	{
		// False when no instance exists.
		return !(null == UIWorldMap.m_This) && UIWorldMap.m_This._IsPlaying();
	}

	public static bool IsVisible()
	{
		return !(null == UIWorldMap.m_This) && UIWorldMap.m_This.m_IsVisible;
	}

	/// <summary>
	/// Master icon positions count from the map texture's top-left corner with y down; they become
	/// coordinates centred on the texture with y up. On an 800x600 map, (100,100) becomes
	/// (-300,200).
	/// </summary>
	public static void ConvertWorldMapPos(ref Vector3 pos)
	{
		if (null == UIWorldMap.m_This || null == UIWorldMap.m_This.m_TextureBG)
		{
			return;
		}
		// The texture's localScale serves as its size in map units, so half of it is the offset
		// from the corner to the centre. pos.z is left as it is.
		Vector3 halfScale = UIWorldMap.m_This.m_TextureBG.transform.localScale * 0.5f;
		pos.x = -halfScale.x + pos.x;
		pos.y = halfScale.y - pos.y;
	}
}
