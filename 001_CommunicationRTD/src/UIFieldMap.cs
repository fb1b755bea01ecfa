/*
 * Displays one field's map under a single root object: a background texture, one icon per
 * non-event area, dotted lines joining connected areas, and time-limited map event icons. The
 * instance registers itself in Awake, and each public static method forwards to it, doing nothing
 * when there is none. Setup builds the content for a field ID and SetVisible toggles it. The zoom
 * and icon-alpha calls start tweens that Update advances each frame, and IsPlaying reports whether
 * a tween or an area icon animation is still running. While the main menu is in field-map mode,
 * Update rechecks the open map events every 40 seconds and rebuilds their icons when the set
 * changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIFieldMap : MonoBehaviour
{
	public enum eZoomIn
	{
		WORLD_TO_FIELD,
		FIELD_TO_AREA
	}

	public enum eZoomOut
	{
		FIELD_TO_WORLD,
		AREA_TO_FIELD
	}

	/// <summary>
	/// Resting position of the root: zoom-in starts here and zoom-out ends here.
	/// </summary>
	private readonly Vector3 POS_DEFAULT = Vector3.zero;

	private readonly float ICON_POS_Z = -40f;

	private readonly float LINE_Z = -20f;

	/// <summary>
	/// Added to an area's map Y before conversion; because ConvertFieldMapPos flips Y, line
	/// endpoints land 10 units lower than the icon positions.
	/// </summary>
	private readonly float LINE_TO_DOWN = 10f;

	private readonly string PATH_MAPEVENTICON_PREFAB = "Prefab/UI/Map/";

	/// <summary>
	/// Seconds between event checks in Update, compared against whole seconds taken from DateTime
	/// ticks.
	/// </summary>
	private readonly long UPDATE_SPAN_SEC = 40L;

	/// <summary>
	/// The live instance used by every static method; set in Awake and cleared in OnDestroy.
	/// </summary>
	private static UIFieldMap m_This;

	[SerializeField]
	private GameObject m_RootObject;

	[SerializeField]
	private GameObject m_AreaIconOriginal;

	[SerializeField]
	private GameObject m_LineOriginal;

	[SerializeField]
	private UITexture m_TextureBG;

	[SerializeField]
	private Animation[] m_Animations;

	[SerializeField]
	private ParticleSystem[] m_Particle;

	/// <summary>
	/// Root scale at world level. Zooms move between this, SCALE_DEFAULT (field view, also restored
	/// by ResetZoom) and SCALE_ZOOM_IN (area view).
	/// </summary>
	[SerializeField]
	private float SCALE_ZOOM_OUT = 1f;

	[SerializeField]
	private float SCALE_DEFAULT = 1.2f;

	[SerializeField]
	private float SCALE_ZOOM_IN = 1.4f;

	[SerializeField]
	private float ZOOM_TIME = 0.3f;

	/// <summary>
	/// Multiplies the zoom offset: with 1 the root moves by the full negated target position.
	/// </summary>
	[SerializeField]
	private float ZOOM_POS_RATIO = 1f;

	[SerializeField]
	private float ICON_ALPHA_TIME = 0.5f;

	[SerializeField]
	private UISprite[] m_Sprites;

	/// <summary>
	/// Field currently built; _Setup skips the rebuild when it is asked for the same ID without
	/// forceUpdate.
	/// </summary>
	private uint m_FieldID;

	private bool m_IsVisible = true;

	/// <summary>
	/// Pooled area icons. The array can be longer than needed; only the first m_UseIconNum entries
	/// belong to the current field and the rest are hidden.
	/// </summary>
	private UIAreaIcon[] m_AreaIcons;

	private int m_UseIconNum;

	/// <summary>
	/// Pooled lines with the same rule: only the first m_UseLineNum entries are live.
	/// </summary>
	private UIFieldMapDottedLine[] m_LineList;

	private int m_UseLineNum;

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

	private UIMapEventIcon[] m_MapEventIcon;

	/// <summary>
	/// IDs of the events whose icons were built, in list order; CheckActiveMapEventMaster compares
	/// a fresh list against it element by element.
	/// </summary>
	private List<uint> m_ActiveMapEventID = new List<uint>(10);

	/// <summary>
	/// Whole seconds of the last event check or setup.
	/// </summary>
	private long m_LastUpdateSec;

	private WorldMap.TouchIconEvent m_MapEventFunc;

	private void Awake()
	{
		UIFieldMap.m_This = this;
	}

	private void OnDestroy()
	{
		UIFieldMap.m_This = null;
		this.DestroyAreaIcon();
		this.DestroyLine();
		this.DestroyMapEventIcon();
	}

	/// <summary>
	/// Destroys each pooled icon's GameObject and empties the pool, so the next Setup has to create
	/// them again.
	/// </summary>
	private void DestroyAreaIcon()
	{
		int num = (this.m_AreaIcons == null) ? 0 : this.m_AreaIcons.Length;
		for (int i = 0; i < num; i++)
		{
			GameObject gameObject = this.m_AreaIcons[i].gameObject;
			this.m_AreaIcons[i] = null;
			UnityEngine.Object.Destroy(gameObject);
		}
		this.m_AreaIcons = null;
		this.m_UseIconNum = 0;
	}

	private void DestroyLine()
	{
		int num = (this.m_LineList == null) ? 0 : this.m_LineList.Length;
		for (int i = 0; i < num; i++)
		{
			GameObject gameObject = this.m_LineList[i].gameObject;
			this.m_LineList[i] = null;
			UnityEngine.Object.Destroy(gameObject);
		}
		this.m_LineList = null;
	}

	private void DestroyMapEventIcon()
	{
		int num = (this.m_MapEventIcon == null) ? 0 : this.m_MapEventIcon.Length;
		for (int i = 0; i < num; i++)
		{
			GameObject gameObject = this.m_MapEventIcon[i].gameObject;
			this.m_MapEventIcon[i] = null;
			UnityEngine.Object.Destroy(gameObject);
		}
		this.m_MapEventIcon = null;
	}

	/// <summary>
	/// m_IsVisible starts true so that this call gets past the early return in _SetVisible and
	/// really hides everything until SetVisible(true).
	/// </summary>
	private void Start()
	{
		this.m_IsPlayingZoom = false;
		this.m_IsPlayingAlpha = false;
		this._SetVisible(false);
	}

	private void Update()
	{
		// Linear tween over ZOOM_TIME seconds. With ZOOM_TIME 0.3 and 0.15 s elapsed, rate is 0.5,
		// so a scale going from 1 to 1.2 is 1.1. The final frame snaps to the exact end values.
		if (this.m_IsPlayingZoom)
		{
			this.m_ZoomTime += Time.deltaTime;
			if (this.ZOOM_TIME <= this.m_ZoomTime)
			{
				this.m_RootObject.transform.localScale = this.m_ScaleEnd;
				this.m_RootObject.transform.localPosition = this.m_PosEnd;
				this.m_IsPlayingZoom = false;
			}
			else
			{
				float rate = this.m_ZoomTime / this.ZOOM_TIME;
				Vector3 delta = this.m_ScaleEnd - this.m_ScaleStart;
				Vector3 localScale = this.m_ScaleStart + delta * rate;
				this.m_RootObject.transform.localScale = localScale;
				delta = this.m_PosEnd - this.m_PosStart;
				Vector3 localPosition = this.m_PosStart + delta * rate;
				// Depth is held at 0 while the tween runs; the final frame uses m_PosEnd as
				// computed.
				localPosition.z = 0f;
				this.m_RootObject.transform.localPosition = localPosition;
			}
		}
		// Same pattern for the icon fade over ICON_ALPHA_TIME, ending exactly at m_AlphaEnd.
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
				float alphaRate = this.m_AlphaTime / this.ICON_ALPHA_TIME;
				float alphaDelta = this.m_AlphaEnd - this.m_AlphaStart;
				float alpha = this.m_AlphaStart + alphaDelta * alphaRate;
				this.SetAlpha(alpha);
			}
		}
		if (MainMenu.Instance.m_MenuMode == UIMainMenu.MENU_MODE.FIELD_MAP)
		{
			DateTime nowTime = ClientData.GetNowTime();
			// DateTime ticks are 100 ns, so dividing by 10,000,000 gives whole seconds.
			long nowSec = nowTime.Ticks / 10000000L;
			if (this.UPDATE_SPAN_SEC <= nowSec - this.m_LastUpdateSec)
			{
				// Icons are rebuilt only when the set or order of open events differs from the
				// last build, and the new icons then play their entry animation. The timer
				// restarts either way.
				if (this.CheckActiveMapEventMaster(this.m_FieldID, ref this.m_ActiveMapEventID))
				{
					this.SetupMapEventIcon(this.m_FieldID, this.m_MapEventFunc);
					if (this.m_MapEventIcon != null)
					{
						UIMapEventIcon[] mapEventIcon = this.m_MapEventIcon;
						for (int i = 0; i < mapEventIcon.Length; i++)
						{
							UIMapEventIcon eventIcon = mapEventIcon[i];
							if (null == eventIcon)
							{
								continue;
							}
							eventIcon.PlayInAnim();
						}
					}
				}
				this.m_LastUpdateSec = nowSec;
			}
		}
	}

	/// <summary>
	/// Event icons are rebuilt and the poll timer restarted on every call. Area icons, lines and
	/// the background are rebuilt only for a new field or when forceUpdate is set.
	/// </summary>
	private void _Setup(uint fieldID, WorldMap.TouchIconEvent funcArea, WorldMap.TouchIconEvent funcMapEvent, bool forceUpdate)
	{
		this.SetupMapEventIcon(fieldID, funcMapEvent);
		DateTime nowTime = ClientData.GetNowTime();
		this.m_LastUpdateSec = nowTime.Ticks / 10000000L;
		// Same field and no forced rebuild: existing icons are kept, touch callbacks are rebound
		// and area status icons refreshed.
		if (!forceUpdate && fieldID == this.m_FieldID)
		{
			for (int i = 0; i < this.m_UseIconNum; i++)
			{
				this.m_AreaIcons[i].SetFunction(funcArea);
				this.m_AreaIcons[i].UpdateStatusIcon();
			}
			int eventIconNum = (this.m_MapEventIcon == null) ? 0 : this.m_MapEventIcon.Length;
			for (int j = 0; j < eventIconNum; j++)
			{
				this.m_MapEventIcon[j].SetFunction(funcMapEvent);
			}
			return;
		}
		// The ID and callback are stored before the master lookup, so a field without master data
		// returns with them changed and the previous icons, lines and background left in place.
		this.m_FieldID = fieldID;
		this.m_MapEventFunc = funcMapEvent;
		UtilQuest.FieldMasterParam fieldMasterParam = UtilQuest.GetFieldMasterParam(this.m_FieldID);
		MasterDataRTD.QuestFieldMaster questFieldMaster = (fieldMasterParam != null) ? fieldMasterParam.master : null;
		MasterDataRTD.QuestAreaMaster[] childAreas = (fieldMasterParam != null) ? fieldMasterParam.childMaster.ToArray() : null;
		if (fieldMasterParam == null)
		{
			return;
		}
		List<MasterDataRTD.QuestAreaMaster> areaList = new List<MasterDataRTD.QuestAreaMaster>(20);
		int loopNum = (childAreas == null) ? 0 : childAreas.Length;
		// Event areas are left out; only regular areas get icons and lines.
		for (int k = 0; k < loopNum; k++)
		{
			UtilQuest.AreaMasterParam areaMasterParam = UtilQuest.GetAreaMasterParam(childAreas[k].id);
			if (areaMasterParam != null && !areaMasterParam.isEvent)
			{
				areaList.Add(areaMasterParam.master);
			}
		}
		int count = areaList.Count;
		string iconName = string.Empty;
		uint firstAreaID = 0u;
		// During this tutorial step the icon of the tutorial's first area is handed to the main
		// menu through m_FirstAreaIconTrans; otherwise firstAreaID stays 0 and no icon matches.
		if (MainMenu.curTutoFlow_New == GlobalDefines.E_TUTO_NEW_500.QUEST_FINAL_INST)
		{
			firstAreaID = MainMenu.Instance.m_FirstAreaIndex;
		}
		// Prepares the pooled icon array from the template for count icons. The loop then walks
		// the whole array, hiding entries at index count and above.
		UIUtil.ExtensionComponentBuffer<UIAreaIcon>(ref this.m_AreaIcons, this.m_AreaIconOriginal, count);
		this.m_UseIconNum = count;
		loopNum = ((this.m_AreaIcons == null) ? 0 : this.m_AreaIcons.Length);
		for (int l = 0; l < loopNum; l++)
		{
			UIAreaIcon areaIcon = this.m_AreaIcons[l];
			if (!(null == areaIcon))
			{
				if (this.m_UseIconNum <= l)
				{
					areaIcon.SetVisible(false);
				}
				else
				{
					iconName = areaList[l].icon_texture;
					iconName = iconName.Replace("areaicon_", string.Empty);
					// Example: index 3 with texture areaicon_xyz gives the name AreaIcon_03_xyz.
					areaIcon.gameObject.name = string.Format("AreaIcon_{0:00}_{1}", l, iconName);
					areaIcon.transform.parent = this.m_RootObject.transform;
					areaIcon.Setup(areaList[l]);
					areaIcon.SetFunction(funcArea);
					if (firstAreaID != 0u && firstAreaID == areaList[l].id)
					{
						Debug.LogWarning(">FirstArea : " + areaList[l].name);
						MainMenu.Instance.m_FirstAreaIconTrans = areaIcon.transform;
					}
					this.m_AreaIcons[l] = areaIcon;
				}
			}
		}
		// One line for each area that names a connected area; connect_area_id 0 means none.
		List<MasterDataRTD.QuestAreaMaster> connectList = new List<MasterDataRTD.QuestAreaMaster>(15);
		for (int m = 0; m < count; m++)
		{
			if (areaList[m].connect_area_id != 0u)
			{
				connectList.Add(areaList[m]);
			}
		}
		this.m_UseLineNum = connectList.Count;
		UIUtil.ExtensionComponentBuffer<UIFieldMapDottedLine>(ref this.m_LineList, this.m_LineOriginal, this.m_UseLineNum);
		loopNum = ((this.m_LineList == null) ? 0 : this.m_LineList.Length);
		for (int n = 0; n < loopNum; n++)
		{
			UIFieldMapDottedLine dottedLine = this.m_LineList[n];
			if (!(null == dottedLine))
			{
				if (this.m_UseLineNum <= n)
				{
					dottedLine.SetVisible(false);
				}
				else
				{
					MasterDataRTD.QuestAreaMaster questAreaMaster = connectList[n];
					if (null == dottedLine.transform.parent)
					{
						dottedLine.gameObject.transform.parent = this.m_RootObject.transform;
					}
					// If the connected ID is not among this field's regular areas, end stays equal
					// to start and the line has zero length.
					Vector3 start = new Vector3((float)questAreaMaster.icon_pos_x, questAreaMaster.icon_pos_y + this.LINE_TO_DOWN, this.LINE_Z);
					Vector3 end = start;
					for (int idx = 0; idx < count; idx++)
					{
						MasterDataRTD.QuestAreaMaster connectArea = areaList[idx];
						if (questAreaMaster.connect_area_id == connectArea.id)
						{
							end = new Vector3((float)connectArea.icon_pos_x, connectArea.icon_pos_y + this.LINE_TO_DOWN, this.LINE_Z);
							break;
						}
					}
					// Both ends are converted from map coordinates to root-local coordinates.
					UIFieldMap.ConvertFieldMapPos(ref start);
					UIFieldMap.ConvertFieldMapPos(ref end);
					dottedLine.Setup(start, end);
					dottedLine.SetVisible(true);
				}
			}
		}
		// Releases the previous background before loading this field's texture from Resources
		// under Map/. If the load fails, the background is left without a texture.
		Texture mainTexture = this.m_TextureBG.mainTexture;
		this.m_TextureBG.mainTexture = null;
		Resources.UnloadAsset(mainTexture);
		mainTexture = null;
		string path = "Map/" + questFieldMaster.map_texture;
		Texture texture = Resources.Load(path) as Texture;
		if (null != texture)
		{
			this.m_TextureBG.mainTexture = texture;
		}
		// Clears this field's new flag once its map has been built.
		ClientData.SetQuestFieldNewFlag(questFieldMaster.flag_no, false);
	}

	/// <summary>
	/// Returns early when the state is unchanged, so repeated calls don't restart animations or
	/// particles. Hiding also clears the particles so none remain when the map is shown again.
	/// </summary>
	private void _SetVisible(bool enable)
	{
		if (enable == this.m_IsVisible)
		{
			return;
		}
		this.m_IsVisible = enable;
		if (this.m_Animations != null)
		{
			Animation[] animations = this.m_Animations;
			for (int i = 0; i < animations.Length; i++)
			{
				Animation animation = animations[i];
				if (!(null == animation))
				{
					if (enable)
					{
						animation.Play();
					}
					else
					{
						animation.Stop();
					}
				}
			}
		}
		if (this.m_Particle != null)
		{
			ParticleSystem[] particle = this.m_Particle;
			for (int j = 0; j < particle.Length; j++)
			{
				ParticleSystem particleSystem = particle[j];
				if (!(null == particleSystem))
				{
					if (enable)
					{
						particleSystem.Play(true);
					}
					else
					{
						particleSystem.Stop(true);
						particleSystem.Clear(true);
					}
				}
			}
		}
		if (null != this.m_TextureBG)
		{
			this.m_TextureBG.enabled = enable;
		}
		if (this.m_AreaIcons != null)
		{
			for (int k = 0; k < this.m_UseIconNum; k++)
			{
				this.m_AreaIcons[k].SetVisible(enable);
			}
		}
		if (this.m_Sprites != null)
		{
			UISprite[] sprites = this.m_Sprites;
			for (int l = 0; l < sprites.Length; l++)
			{
				UISprite sprite = sprites[l];
				if (!(null == sprite))
				{
					sprite.enabled = enable;
				}
			}
		}
		for (int m = 0; m < this.m_UseLineNum; m++)
		{
			this.m_LineList[m].SetVisible(enable);
		}
		// Event field icons appear with the field map but are hidden only when the world map is
		// not visible either.
		if (enable || !UIWorldMap.IsVisible())
		{
			UIEventFieldIcon.SetVisible(enable);
		}
		if (this.m_MapEventIcon != null && 0 < this.m_MapEventIcon.Length)
		{
			UIMapEventIcon[] mapEventIcon = this.m_MapEventIcon;
			for (int n = 0; n < mapEventIcon.Length; n++)
			{
				UIMapEventIcon eventIcon = mapEventIcon[n];
				if (!(null == eventIcon))
				{
					eventIcon.SetVisible(enable);
				}
			}
		}
	}

	/// <summary>
	/// WORLD_TO_FIELD scales from SCALE_ZOOM_OUT to SCALE_DEFAULT; FIELD_TO_AREA scales from
	/// SCALE_DEFAULT to SCALE_ZOOM_IN. POS_DEFAULT is zero, so the end position is -target *
	/// ZOOM_POS_RATIO: target (100, 50, 0) with ratio 1 ends at (-100, -50, 0). Start values are
	/// applied immediately and Update runs the rest.
	/// </summary>
	private void _PlayZoomIn(UIFieldMap.eZoomIn zoomType, Vector3 target)
	{
		Vector3 scaleIn = new Vector3(this.SCALE_ZOOM_IN, this.SCALE_ZOOM_IN, 1f);
		Vector3 scaleOut = new Vector3(this.SCALE_ZOOM_OUT, this.SCALE_ZOOM_OUT, 1f);
		Vector3 scaleDefault = new Vector3(this.SCALE_DEFAULT, this.SCALE_DEFAULT, 1f);
		this.m_ZoomTime = 0f;
		this.m_IsPlayingZoom = true;
		this.m_ScaleStart = ((zoomType != UIFieldMap.eZoomIn.FIELD_TO_AREA) ? scaleOut : scaleDefault);
		this.m_ScaleEnd = ((zoomType != UIFieldMap.eZoomIn.FIELD_TO_AREA) ? scaleDefault : scaleIn);
		this.m_RootObject.transform.localScale = this.m_ScaleStart;
		this.m_PosStart = this.POS_DEFAULT;
		this.m_PosEnd = -(this.m_PosStart + (target - this.m_PosStart) * this.ZOOM_POS_RATIO);
		this.m_RootObject.transform.localPosition = this.m_PosStart;
	}

	/// <summary>
	/// Reverse of the zoom-in: the position starts at -start and moves toward POS_DEFAULT, reaching
	/// it with ratio 1. AREA_TO_FIELD scales SCALE_ZOOM_IN to SCALE_DEFAULT; FIELD_TO_WORLD scales
	/// SCALE_DEFAULT to SCALE_ZOOM_OUT.
	/// </summary>
	private void _PlayZoomOut(UIFieldMap.eZoomOut zoomType, Vector3 start)
	{
		Vector3 scaleIn = new Vector3(this.SCALE_ZOOM_IN, this.SCALE_ZOOM_IN, 1f);
		Vector3 scaleOut = new Vector3(this.SCALE_ZOOM_OUT, this.SCALE_ZOOM_OUT, 1f);
		Vector3 scaleDefault = new Vector3(this.SCALE_DEFAULT, this.SCALE_DEFAULT, 1f);
		this.m_ZoomTime = 0f;
		this.m_IsPlayingZoom = true;
		this.m_ScaleStart = ((zoomType != UIFieldMap.eZoomOut.AREA_TO_FIELD) ? scaleDefault : scaleIn);
		this.m_ScaleEnd = ((zoomType != UIFieldMap.eZoomOut.AREA_TO_FIELD) ? scaleOut : scaleDefault);
		this.m_RootObject.transform.localScale = this.m_ScaleStart;
		this.m_PosStart = -start;
		this.m_PosEnd = this.m_PosStart + (this.POS_DEFAULT - this.m_PosStart) * this.ZOOM_POS_RATIO;
		this.m_RootObject.transform.localPosition = this.m_PosStart;
	}

	/// <summary>
	/// Snaps straight to the field view without a tween.
	/// </summary>
	private void _ResetZoom()
	{
		Vector3 localScale = new Vector3(this.SCALE_DEFAULT, this.SCALE_DEFAULT, 1f);
		this.m_RootObject.transform.localScale = localScale;
		this.m_RootObject.transform.localPosition = Vector3.zero;
	}

	private void _PlayIconIn()
	{
		for (int i = 0; i < this.m_UseIconNum; i++)
		{
			this.m_AreaIcons[i].PlayInAnim();
		}
		if (this.m_MapEventIcon != null)
		{
			UIMapEventIcon[] mapEventIcon = this.m_MapEventIcon;
			for (int j = 0; j < mapEventIcon.Length; j++)
			{
				UIMapEventIcon eventIcon = mapEventIcon[j];
				if (!(null == eventIcon))
				{
					eventIcon.PlayInAnim();
				}
			}
		}
	}

	/// <summary>
	/// Fades area icons and lines from 1 to 0, or from 0 to 1 with a small-icon animation, over
	/// ICON_ALPHA_TIME.
	/// </summary>
	private void _PlayIconAlpha(bool visible)
	{
		this.m_AlphaStart = ((!visible) ? 1f : 0f);
		this.m_AlphaEnd = ((!visible) ? 0f : 1f);
		this.m_AlphaTime = 0f;
		this.m_IsPlayingAlpha = true;
		if (visible)
		{
			for (int i = 0; i < this.m_UseIconNum; i++)
			{
				this.m_AreaIcons[i].PlaySmallAnim();
			}
		}
		// Applying the start alpha now means nothing shows the old alpha before the first Update.
		this.SetAlpha(this.m_AlphaStart);
		// SetAlpha does not cover event icons; they play their entry animation or hide instead.
		if (this.m_MapEventIcon != null && 0 < this.m_MapEventIcon.Length)
		{
			UIMapEventIcon[] mapEventIcon = this.m_MapEventIcon;
			for (int j = 0; j < mapEventIcon.Length; j++)
			{
				UIMapEventIcon eventIcon = mapEventIcon[j];
				if (!(null == eventIcon))
				{
					if (visible)
					{
						eventIcon.PlayInAnim();
					}
					else
					{
						eventIcon.Hide();
					}
				}
			}
		}
	}

	/// <summary>
	/// Only the in-use area icons and lines are changed.
	/// </summary>
	private void SetAlpha(float alpha)
	{
		for (int i = 0; i < this.m_UseIconNum; i++)
		{
			this.m_AreaIcons[i].SetAlpha(alpha);
		}
		for (int j = 0; j < this.m_UseLineNum; j++)
		{
			this.m_LineList[j].SetAlpha(alpha);
		}
	}

	/// <summary>
	/// True while a zoom or fade tween runs, or while any in-use area icon reports it is playing.
	/// </summary>
	private bool _IsPlaying()
	{
		bool flag = this.m_IsPlayingZoom || this.m_IsPlayingAlpha;
		if (!flag)
		{
			for (int i = 0; i < this.m_UseIconNum; i++)
			{
				if (this.m_AreaIcons[i].IsPlaying())
				{
					flag = true;
					break;
				}
			}
		}
		return flag;
	}

	/// <summary>
	/// Destroys the current event icons and builds one for each listed event of this field that
	/// EnableMapEvent accepts. An event whose prefab or UIMapEventIcon component is missing gets no
	/// icon and no ID entry.
	/// </summary>
	private void SetupMapEventIcon(uint fieldID, WorldMap.TouchIconEvent funcMapEvent)
	{
		int iconIndex = 0;
		DateTime nowTimeUTC = ClientData.GetNowTimeUTC();
		this.m_ActiveMapEventID.Clear();
		this.DestroyMapEventIcon();
		List<UIMapEventIcon> list = new List<UIMapEventIcon>(5);
		using (List<UtilQuest.MapEventMasterParam>.Enumerator enumerator = UtilQuest.m_ActiveMapEventList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				UtilQuest.MapEventMasterParam current = enumerator.Current;
				if (current != null)
				{
					if (current.master != null)
					{
						if (fieldID == current.master.parent_field_id)
						{
							if (this.EnableMapEvent(current.master, nowTimeUTC))
							{
								GameObject prefab = Resources.Load(this.PATH_MAPEVENTICON_PREFAB + current.master.icon) as GameObject;
								if (!(null == prefab))
								{
									GameObject instance = UnityEngine.Object.Instantiate(prefab) as GameObject;
									prefab = null;
									UIMapEventIcon component = instance.GetComponent<UIMapEventIcon>();
									if (!(null == component))
									{
										// Unity names a clone Foo(Clone), so it becomes Foo(00),
										// Foo(01) and so on.
										instance.name = instance.name.Replace("Clone", string.Format("{0:00}", iconIndex++));
										instance.transform.parent = this.m_RootObject.transform;
										// Event positions use map coordinates, converted like the
										// area lines, at depth ICON_POS_Z.
										Vector3 pos = new Vector3((float)current.master.icon_pos_x, (float)current.master.icon_pos_y, this.ICON_POS_Z);
										UIFieldMap.ConvertFieldMapPos(ref pos);
										instance.transform.localPosition = pos;
										instance.transform.localScale = Vector3.one;
										component.Setup(current.master.icon_type, current.master.id, true);
										component.SetFunction(funcMapEvent);
										list.Add(component);
										this.m_ActiveMapEventID.Add(current.master.id);
									}
								}
							}
						}
					}
				}
			}
		}
		this.m_MapEventIcon = list.ToArray();
		list = null;
	}

	/// <summary>
	/// Open when the current UTC time, as an HHMM number, lies in [open_timezone, close_timezone)
	/// and uses remain. Example: 09:05 gives 905, which is open for 900 to 1200.
	/// </summary>
	private bool EnableMapEvent(MasterDataRTD.MapEventMaster master, DateTime nowTimeUTC)
	{
		bool isClosed = true;
		string timeText = string.Format("{0:00}{1:00}", nowTimeUTC.Hour, nowTimeUTC.Minute);
		int nowTime = 0;
		if (int.TryParse(timeText, out nowTime))
		{
			if (2400 <= nowTime)
			{
				nowTime = 0;
			}
			int openTime = (int)master.open_timezone;
			int closeTime = (int)master.close_timezone;
			if (openTime < closeTime)
			{
				if (openTime <= nowTime && nowTime < closeTime)
				{
					isClosed = false;
				}
			}
			else
			{
				// When open is not below close, the window crosses midnight: for 2200 to 200, 2330
				// is open through afterOpen and 130 through beforeClose.
				bool afterOpen = openTime <= nowTime && nowTime <= 2400;
				bool beforeClose = 0 <= nowTime && nowTime < closeTime;
				if (afterOpen || beforeClose)
				{
					isClosed = false;
				}
			}
		}
		if (isClosed)
		{
			return false;
		}
		// Uses remaining are max_count minus the client's count: max 3 with 3 used leaves 0 and
		// the event is disabled.
		int mapEventCount = ClientData.GetMapEventCount(master.id);
		mapEventCount = (int)master.max_count - mapEventCount;
		return 1 <= mapEventCount;
	}

	/// <summary>
	/// Returns true when the open events differ from activeList in count, membership or order, and
	/// also when activeList is null. Update uses this to decide on a rebuild.
	/// </summary>
	private bool CheckActiveMapEventMaster(uint fieldID, ref List<uint> activeList)
	{
		if (activeList == null)
		{
			return true;
		}
		DateTime nowTimeUTC = ClientData.GetNowTimeUTC();
		List<uint> list = new List<uint>(10);
		using (List<UtilQuest.MapEventMasterParam>.Enumerator enumerator = UtilQuest.m_ActiveMapEventList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				UtilQuest.MapEventMasterParam current = enumerator.Current;
				if (current != null)
				{
					if (current.master != null)
					{
						if (fieldID == current.master.parent_field_id)
						{
							if (this.EnableMapEvent(current.master, nowTimeUTC))
							{
								list.Add(current.master.id);
							}
						}
					}
				}
			}
		}
		// The comparison is by position, so the same IDs in a different order also count as a
		// change.
		if (activeList.Count != list.Count)
		{
			return true;
		}
		for (int i = 0; i < activeList.Count; i++)
		{
			if (activeList[i] != list[i])
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Does nothing if no instance exists; forceUpdate rebuilds everything even for the current
	/// field.
	/// </summary>
	public static void Setup(uint fieldID, WorldMap.TouchIconEvent funcArea, WorldMap.TouchIconEvent funcMapEvent, bool forceUpdate = false)
	{
		if (null != UIFieldMap.m_This)
		{
			UIFieldMap.m_This._Setup(fieldID, funcArea, funcMapEvent, forceUpdate);
		}
	}

	public static bool IsReady()
	{
		// Always reports ready.
		return true;
	}

	public static void SetVisible(bool enable)
	{
		if (null == UIFieldMap.m_This)
		{
			return;
		}
		if (enable)
		{
			// Showing the field map clears the client's last-world-map flag before the map is
			// shown.
			ClientData.m_useLastMapWorld = false;
		}
		UIFieldMap.m_This._SetVisible(enable);
	}

	public static void PlayZoomIn(UIFieldMap.eZoomIn zoomType, Vector3 target)
	{
		if (null == UIFieldMap.m_This)
		{
			return;
		}
		UIFieldMap.m_This._PlayZoomIn(zoomType, target);
	}

	public static void PlayZoomOut(UIFieldMap.eZoomOut zoomType, Vector3 start)
	{
		if (null == UIFieldMap.m_This)
		{
			return;
		}
		UIFieldMap.m_This._PlayZoomOut(zoomType, start);
	}

	public static void ResetZoom()
	{
		if (null == UIFieldMap.m_This)
		{
			return;
		}
		UIFieldMap.m_This._ResetZoom();
	}

	public static void PlayIconIn()
	{
		if (null == UIFieldMap.m_This)
		{
			return;
		}
		UIFieldMap.m_This._PlayIconIn();
	}

	public static void PlayIconAlpha(bool visible)
	{
		if (null == UIFieldMap.m_This)
		{
			return;
		}
		UIFieldMap.m_This._PlayIconAlpha(visible);
	}

	public static void SetIconAlpha(bool visible)
	{
		if (null == UIFieldMap.m_This)
		{
			return;
		}
		// Sets the alpha at once, without a tween.
		float alpha = (!visible) ? 0f : 1f;
		UIFieldMap.m_This.SetAlpha(alpha);
	}

	public static bool IsPlaying()
	{
		// False when no instance exists.
		return !(null == UIFieldMap.m_This) && UIFieldMap.m_This._IsPlaying();
	}

	public static bool IsVisible()
	{
		return !(null == UIFieldMap.m_This) && UIFieldMap.m_This.m_IsVisible;
	}

	/// <summary>
	/// Turns map coordinates (origin at the background's top-left, Y downward) into coordinates
	/// centred on the background. With a background scale of 1024×768 the halves are 512 and 384,
	/// so (100, 50) becomes (-412, 334). The position is left unchanged when no instance exists.
	/// </summary>
	public static void ConvertFieldMapPos(ref Vector3 pos)
	{
		if (null == UIFieldMap.m_This)
		{
			return;
		}
		Vector3 halfScale = UIFieldMap.m_This.m_TextureBG.transform.localScale * 0.5f;
		pos.x = -halfScale.x + pos.x;
		pos.y = halfScale.y - pos.y;
	}
}
