/*
 * Drives one unit icon cell that sits on a long-press button. A Setup variant stores the unit, its
 * selection number, its selected, new and favorite flags and a tap function, picks a display mode
 * and calls UpdatePanel, which redraws the sprites and labels from those fields. UpdatePanel takes
 * one of several paths: an empty cell when there is no unit, ZUKAN mode with a number label and
 * NEW mark, the list modes (LEVEL, MATERIAL, MATERIAL_LIST) with level, bonus or NEW info, the
 * number badge and the party slot marker, and any other mode with an "I"-prefixed icon and a
 * favorite badge. SetNumber and SetFavoriteFlag change a field and then run UpdatePanel again.
 * ShowPartyPos, SetPartyPos, ShowUse and SetIconHalfColor each change a single widget without a
 * full redraw.
 */
using UnityEngine;

[System.Serializable]
public class UnitPanel : LongPressButton {
    //----------------------------------------------------
    // 定数
    //----------------------------------------------------
    public enum ENTRY_STATE {
        /// <summary>
        /// SetupZukan casts the collection record's status to this enum; a status equal to none of
        /// these values falls through to the unlock-flag check there.
        /// </summary>
        UNKNOWN = 0,
        ENTRY = 100,
        ENTRY_SUB = 10,
        MAX,
    };

    //----------------------------------------------------
    // メンバ変数
    //----------------------------------------------------
    public enum FUNC {
        NONE,				// なし
        SELECT,				// 選択
		SELECT_DETAIL,		// その他インベントリ 選択・詳細ボタンタップ
        DETAIL_LONG,		// 詳細（長押し）
        DETAIL_TOUCH,		// 詳細（押すだけ）
        DETAIL,             // 詳細（図鑑
    };
	// 表示形態
	public enum MODE {
		LEVEL,				// 通常（レベル
		ZUKAN,				// 図鑑
		PARTY,				// パーティ
		SELL,				// 売却
		MATERIAL,			// 素材＆合体＆進化のダックアイコン
        MATERIAL_LIST,      // 素材リスト。最終的にはMATERIALに指定可能
	};
	
	/// <summary>
	/// Localized prefixes fetched on first use by UpdatePanel and then shared by every panel.
	/// </summary>
	private static	string	textNo;		// No.
	private static	string	textLevel;	// Lv.

	public bool			     newFlag = false;			// NEWマーク
	public bool			     selected = false;			// 選択
    public bool              favoriteFlag = false;      // お気に入りマーク
	public FUNC 		     func = FUNC.DETAIL_LONG;	// ファンクション
	/// <summary>
	/// Set by the Setup variants and ClearEmpty; it decides which branch UpdatePanel takes.
	/// </summary>
	private MODE             mode;

    /// <summary>
    /// In list modes a value above zero is shown in the number badge; in ZUKAN mode it follows the
    /// No. prefix; Clear sets it to -1.
    /// </summary>
    public int			   selNumber = 0;	// 選択順番
	/// <summary>
	/// Set by UpdatePanel when the info label shows a positive bonus, so ClearNewFlag can leave a
	/// bonus label visible.
	/// </summary>
	private bool		   isInfoBonus = false;		// (NEW)の上にボーナスが来てたら表示しない

    public MasterDataRTD.UnitData unit;					// ユニットデータ

	[SerializeField]
	private ENTRY_STATE e_State;
	

	public UISprite			icon;		// アイコン
	public UISprite				partyPosition;  // パーティ位置表示
	public UISprite				selectedPanel;	// 「はめてます」
	public UISprite				numberBase;	// [number]
	public UILabel				level;		// レベル
	private static string		numberBaseName = "menu_party_selectnumber";
    private static string       numberBaseFavoriteName = "menu_favorite";
	public UILabel				extra;		// 選択番号など
	public UILabel				info;		// (情報)
	public Color                IconHalfColor;
	public Color                LevelColor;
	public Color                ZukanColor;
	public Color                PartyColor;
	public Color                SellColor;

	/// <summary>
	/// Indexed by the slot from GetActivePartyMemberID or the argument to SetPartyPos, so valid
	/// positions are 0 to 4.
	/// </summary>
	private string[] m_PartyPosSpriteName = {
		"main_party_leader",
		"main_party_2nd",
		"main_party_3rd",
		"main_party_4th",
		"main_party_5th",
	};
	/// <summary>
	/// Marker sprite for a helper unit that matches the selected quest; ShowPartyPos leaves the
	/// marker alone while this sprite is showing.
	/// </summary>
	private string EVENT_LABEL = "main_party_event";

    public void Awake()
    {
        this.isInfoBonus = false;
    }

	/// <summary>
	/// Resets to an empty slot: shows the empty icon, hides the level, party, selection, badge and
	/// extra widgets and drops the unit; info is optional, hence its null check.
	/// </summary>
	public void Clear() {
		icon.enabled = true;
		Singleton<UnitIconManager>.Instance.SetUpUnitIconSprite(icon,  "icon_empty");
		level.enabled = false;
		partyPosition.enabled = false;
		selectedPanel.enabled = false;
		numberBase.enabled = false;
		extra.enabled = false;
		if( info != null ){
			info.enabled = false;
		}
		isInfoBonus = false;
		selNumber = -1;
		unit = null;
	}

	public void ClearEmpty() {
		Clear();
		// Switching to MATERIAL makes a later UpdatePanel with no unit route back here instead of
		// to Clear.
		mode = MODE.MATERIAL;

		Singleton<UnitIconManager>.Instance.SetUpUnitIconSprite(icon,  "icon_empty");
	}

	/// <summary>
	/// Uses LEVEL mode; func defaults to DETAIL here, unlike the field default DETAIL_LONG.
	/// </summary>
	public void Setup(MasterDataRTD.UnitData _unit, int _no = -1, bool _sel = false, bool _newFlag = false, bool _favoriteFlag = false, FUNC _func = FUNC.DETAIL) {
		unit = _unit;
		selNumber = _no;
		selected = _sel;
		newFlag = _newFlag;
        favoriteFlag = _favoriteFlag;
		func = _func;

        mode = MODE.LEVEL;
		UpdatePanel();
	}
    public void Setup(MasterDataRTD.UnitData _unit, int _no, bool _sel, bool _newFlag, bool _favoriteFlag, FUNC _func, bool _notUse) {
        unit = _unit;
        selNumber = _no;
        selected = _sel;
        newFlag = _newFlag;
        favoriteFlag = _favoriteFlag;
        func = _func;

        mode = MODE.LEVEL;
        UpdatePanel();

        // With _notUse, a non-leader unit whose member_id is 0 has the selectedPanel mark hidden;
        // this has to follow UpdatePanel, which turns the mark on whenever selected is true.
        if (_notUse)
        {
            if (! this.unit.IsLeader()
                && this.unit.member_id == 0)
            {
                this.selectedPanel.enabled = false;
            }
        }
    }

    public void SetupMaterialList(MasterDataRTD.UnitData _unit, int _no, bool _sel, bool _newFlag, bool _favoriteFlag, FUNC _func)
    {
        unit = _unit;
        selNumber = _no;
        selected = _sel;
        newFlag = _newFlag;
        favoriteFlag = _favoriteFlag;
        func = _func;

        mode = MODE.MATERIAL_LIST;
        UpdatePanel();
    }

	/// <summary>
	/// Fills an encyclopedia cell from the player's collection record for unit.master.id, writing
	/// instance_id, and in the ENTRY case unit_id, straight onto the passed unit object, so anyone
	/// else holding that object sees the change.
	/// </summary>
	public void SetupZukan( MasterDataRTD.UnitData _unit, int _no) {
		unit = _unit;
		selNumber = _no;
		selected = false;
		favoriteFlag = false;
		func = FUNC.DETAIL;
		
		mode = MODE.ZUKAN;

        var collect = ClientData.m_PlayerLogin.GetCollectData((uint)unit.master.id);
        ENTRY_STATE state;
		if (collect != null) {
            // A missing record counts as UNKNOWN; any status other than 0, 100 or 10 goes to the
            // default branch.
            state = (ENTRY_STATE)collect.status;
		}else{
			state = ENTRY_STATE.UNKNOWN;
		}

		// 図鑑用情報をセット
		switch( state ){
			case ENTRY_STATE.UNKNOWN:
				// 未発見
				unit.instance_id = 0;
				newFlag = false;
				break;

			case ENTRY_STATE.ENTRY:
				// 発見
				unit.instance_id = 1;// 背景色変化の為ダミーを入れる
				// Only ENTRY copies master.id into unit_id; UpdatePanel shows the locked icon
				// whenever unit_id is 0, so the other found cases show the real icon only if
				// unit_id was already set.
				unit.unit_id = unit.master.id;
				newFlag = SaveDataManager.m_UnitNewFlag.GetBit( unit.master.flag_no );
				break;

			case ENTRY_STATE.ENTRY_SUB:
				// 発見
				unit.instance_id = 1;// 背景色変化の為ダミーを入れる
				newFlag = SaveDataManager.m_UnitNewFlag.GetBit( unit.master.flag_no );
				break;

			// A status outside the enum counts as found only when the unlock bit at master.flag_no
			// is set; otherwise it is treated like UNKNOWN.
			default:
				// 発見(進化ユニットのみ。フレンドからゲットしたとか？
				if (SaveDataManager.m_UnitUnlockFlag.GetBit(unit.master.flag_no))
                {
					unit.instance_id = 1;// 背景色変化の為ダミーを入れる
					newFlag = SaveDataManager.m_UnitNewFlag.GetBit( unit.master.flag_no );
                }else{
					unit.instance_id = 0;
					newFlag = false;
                }
				break;
		}

		UpdatePanel();
	}

	public void UpdatePanel() {
        // Reset first so that only this redraw's bonus decides what ClearNewFlag may hide.
        this.isInfoBonus = false;

		// With no unit the cell is emptied and nothing else is drawn.
		if( unit == null ) {
			if (this.mode == MODE.MATERIAL) {
				ClearEmpty();
	        } else {
	            Clear();
			}
			return;
		}

		// The level label shows the No. prefix plus selNumber (selNumber 12 gives the prefix
		// followed by 12), and info shows only NEW because bonuses are ignored here.
		if( mode == MODE.ZUKAN ){
			if (unit.unit_id == 0 || unit.master == null) {
				Singleton<UnitIconManager>.Instance.SetUpUnitIconSprite(icon,  "icon_locked");
            } else {
                Singleton<UnitIconManager>.Instance.SetUpUnitIconSprite(icon, unit.master.icon_name);
            }
			icon.color = Color.white;

			if( textNo == null ){
				textNo = GameText.Get("UT_NO");
			}

			if( level != null ){
				level.text = textNo + selNumber;
				level.color = ZukanColor;
			}

			if( info != null ){
				// お気に入り情報が存在しない
				if( newFlag ) {
					info.color = GlobalDefines.UnitPanelInfo_New;
					info.text = "NEW!";
					info.enabled = true;
				} else {
					info.enabled = false;
				}
			}
		}else{
			if( mode == MODE.LEVEL || mode == MODE.MATERIAL || mode == MODE.MATERIAL_LIST) {
				if (unit.unit_id == 0 || unit.master == null) {
					// A unit with unit_id 0 or no master data gets the icon_info_mail sprite, and
					// its level label is hidden further down.
					Singleton<UnitIconManager>.Instance.SetUpUnitIconSprite(icon, "icon_info_mail");
				} else {
					Singleton<UnitIconManager>.Instance.SetUpUnitIconSprite(icon, unit.master.icon_name);
				}

				// Priority order: selected shows the selectedPanel mark; otherwise a positive
				// selNumber shows the badge (3 shows "3"); otherwise the icon is drawn at full
				// color. Both marked states dim the icon with IconHalfColor.
				if (selected) {
					icon.color = IconHalfColor;
					selectedPanel.enabled = true;
					numberBase.enabled = false;
					extra.enabled = false;
				} else if (selNumber > 0) {
					icon.color = IconHalfColor;
					selectedPanel.enabled = false;
					numberBase.enabled = true;
					extra.enabled = true;
					extra.text = string.Empty + selNumber;
				} else {
					icon.color = Color.white;
					selectedPanel.enabled = false;
					numberBase.enabled = false;
					extra.enabled = false;
				}

				if( unit.unit_id != 0 && unit.master != null ){
					if(!level.enabled) {
						level.enabled = true;
					}

					// レベル表示
					if ( textLevel == null ) {
						textLevel = GameText.Get("UT_LV");
					}
					level.text = textLevel + unit.level;
					level.color = LevelColor;

				}else{
					if (level.enabled) {
						level.enabled = false;
					}
				}

                // ユニット情報
					if (info != null) {
						// A positive total bonus takes precedence over NEW and sets isInfoBonus,
						// so a bonus of 5 shows "+5"; NEW appears only when the bonus is zero or
						// below.
						int bonus = unit.GetTotalBonus();

						// 合計値がプラスならそっちでおｋ！
						if (bonus > 0) {
                            this.isInfoBonus = true;

							info.color = GlobalDefines.Color_UnitPanel_Delux;
							info.text = "+" + bonus;
							info.enabled = true;
						}
						// 合計値が0で、NEWフラグがあったらNEWにしとく
						else if (newFlag) {
							info.color = GlobalDefines.UnitPanelInfo_New;
							info.text = "NEW!";
							info.enabled = true;
						} else { // 両方とも無ければ表示しない
							info.enabled = false;
						}
					}

                // パーティ位置チェック
				var pos = ClientData.m_PartyInfo.GetActivePartyMemberID(unit.instance_id);
				// Positions 0 to 2 always show the slot marker. Positions 3 and 4 show it only on
				// the six-member quest confirm screen or when the six-member flag is set;
				// otherwise the marker is hidden, and when MainMenu exists the selectedPanel mark
				// is hidden too.
				if(pos >= 0){
					partyPosition.spriteName = m_PartyPosSpriteName[pos];
					if (pos > 2) {
						// はじくられる他にも出さない条件がいくつもある
						if (MainMenu.Instance != null) {
							if (MainMenu.Instance.m_MenuMode == UIMainMenu.MENU_MODE.QUEST_CONFIRM_6 ||
								MMUnitPartyList.QUEST_CONFIRM_MODE_6) {
								partyPosition.enabled = true;
							} else {
								partyPosition.enabled = false;
								selectedPanel.enabled = false;
							}
						} else {
							partyPosition.enabled = false;
						}
					} else {
						partyPosition.enabled = true;
					}
				}else{
					// Outside the active party, a helper whose unit_id equals the selected quest's
					// h_id gets the event sprite on either quest confirm screen; otherwise the
					// marker is hidden.
					var mm = MainMenu.Instance;
					bool showEvent = false;
					if (unit.isHelper && MainMenu.m_SelectedQuest != null && unit.unit_id == MainMenu.m_SelectedQuest.h_id && null != mm) {
						if (mm.m_MenuMode == UIMainMenu.MENU_MODE.QUEST_CONFIRM ||
							mm.m_MenuMode == UIMainMenu.MENU_MODE.QUEST_CONFIRM_6)
						{
							partyPosition.enabled = true;
							partyPosition.spriteName = EVENT_LABEL;
							showEvent = true;
						}
					}
					if (!showEvent) {
						partyPosition.enabled = false;
					}
				}
			// The badge sprite is swapped between the number base and the favorite sprite only
			// when it differs, then resized by MakePixelPerfect. A favorite turns the badge on
			// even after the selection logic above hid it, and in MATERIAL_LIST mode it also dims
			// the icon.
			if(!favoriteFlag){
				if (numberBase.spriteName != numberBaseName) {
					numberBase.spriteName = numberBaseName;
					var outer = numberBase.sprite.outer;
					numberBase.cachedTransform.localScale.Set(outer.width, outer.height, 1.0f);
					numberBase.MakePixelPerfect ();
				}
			}else{
					if (numberBase.spriteName != numberBaseFavoriteName) {
						numberBase.spriteName = numberBaseFavoriteName;
						var outer = numberBase.sprite.outer;
						var scl = numberBase.cachedTransform.localScale;
						scl.Set(outer.width, outer.height, 1.0f);
						numberBase.MakePixelPerfect ();
					}
					numberBase.enabled = true;
					if (this.mode == MODE.MATERIAL_LIST) {
						icon.color = IconHalfColor;

					}
			}
				
			}else{
				// アイコン表示
				if (unit.unit_id == 0 || unit.master == null) {
					// In other modes the sprite name is "I" plus the master id (id 25 gives
					// "I25"), and the level, selection and party widgets are left as they were.
					Singleton<UnitIconManager>.Instance.SetUpUnitIconSprite(icon,  "icon_locked");
                } else {
                    Singleton<UnitIconManager>.Instance.SetUpUnitIconSprite(icon, "I" + unit.master.id);
                }

				UpdateFavoriteIcon(favoriteFlag);

                // ユニット情報
				if (info != null) {
					// Only a positive bonus is shown here; newFlag is not used in these modes.
					int bonus = unit.GetTotalBonus();

					// ボーナスが合ったらそっちで
					if (bonus > 0) {
						this.isInfoBonus = true;

						info.color = GlobalDefines.Color_UnitPanel_Delux;
						info.text = "+" + bonus;
						info.enabled = true;
					} else { // 両方とも無ければ表示しない
						info.enabled = false;
					}
				}
			}
		}
	}

	public void SetNumber(int s) {
		// Changing the number needs a full redraw, because it decides both the badge and the icon
		// dimming.
		selNumber = s;
		UpdatePanel();
	}

	public void ClearNewFlag() {
        // Acts only while the info label is visible: it clears newFlag and hides the label unless
        // the label shows a bonus, so a "+N" stays.
        if (this.info != null && info.enabled)
        {
            newFlag = false;
            if (!this.isInfoBonus && this.info != null)
            {
                info.enabled = false;
            }
        }
	}

    public void SetFavoriteFlag(bool favorite)
    {
        // Redraws only on a real change, so repeated calls with the same value cost nothing.
        if (favoriteFlag != favorite)
        {
            favoriteFlag = favorite;
            UpdatePanel();
        }
    }

    public void UpdateFavoriteIcon(bool favorite)
    {
        // Unlike SetFavoriteFlag, this does not redraw. It stores the flag and swaps or hides the
        // shared numberBase badge, so turning the favorite off also hides a selection number
        // badge.
        favoriteFlag = favorite;
        if (favoriteFlag)
        {
            if (numberBase.spriteName != numberBaseFavoriteName)
            {
                numberBase.spriteName = numberBaseFavoriteName;
                var outer = numberBase.sprite.outer;
                Vector3 scl = numberBase.cachedTransform.localScale;
                scl.Set(outer.width, outer.height, 1.0f);
                numberBase.MakePixelPerfect();
            }
            numberBase.enabled = true;
        }
        else
        {
            if (numberBase.spriteName != numberBaseName)
            {
                numberBase.spriteName = numberBaseName;
                var outer = numberBase.sprite.outer;
                numberBase.cachedTransform.localScale.Set(outer.width, outer.height, 1.0f);
                numberBase.MakePixelPerfect();
            }
            numberBase.enabled = false;
        }
    }

	public void ShowPartyPos(bool isView)
	{
		// A helper showing the event sprite keeps it visible whatever isView is.
		if( unit != null && unit.isHelper && partyPosition.spriteName.CompareTo(EVENT_LABEL) == 0 )
		{
			return;
		}
		partyPosition.enabled = isView;
	}

	/**
	 * 表示をしてポジション番号で画像を差し替えるのに使用
	 * @param	isView	表示非表示
	 * @param	mem_pos	ポジション番号
	 */
	public void SetPartyPos(bool isView,int mem_pos)
	{
		partyPosition.enabled = isView;
		// mem_pos indexes the five slot sprites, so only 0 to 4 are valid.
		partyPosition.spriteName = m_PartyPosSpriteName[mem_pos];
	}

	/**
	 * USEマーク表示。
	 * @param	isView	表示非表示
	 * @param	isSelect	blur表示
	 */
	public void ShowUse(bool isView, bool isSelect = false)
	{
		// With isSelect the icon is dimmed and the badge hidden, matching UpdatePanel's selected
		// look; without it only the mark changes.
		selectedPanel.enabled = isView;
		if (isSelect) {
			icon.color = IconHalfColor;
			numberBase.enabled = false;
			extra.enabled = false;
		}
	}

	/**
	 * アイコンをグレーアウトさせる。
	 * @param	isHalfColor グレーアウトさせるかさせないか
	 */
	public void SetIconHalfColor(bool isHalfColor)
	{
		if( isHalfColor )
			icon.color = IconHalfColor;
		else
			icon.color = Color.white;
	}
}
