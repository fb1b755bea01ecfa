/*
 * Drives one selectable panel tile in two modes: in field mode a single panel is dragged and
 * dropped back on itself to move across the level, and in battle mode panels are dragged over to
 * build a chain that is then sent. Each panel holds a Panel record that PopPanel takes first from
 * NextPanelData and otherwise from PanelDeck. PopPanel also refreshes the sprites and the SP
 * effect and relinks the panel to the left end of the LeftPanel/RightPanel row. The input handlers
 * are reached by message name, as the SendMessage call in OnButtonHoldDraggingField shows. Each
 * handler returns early unless SelectPanelManager.CanSelect is true, then picks the field or
 * battle path from IsFieldMode. Init must run first, since it records the home scale and collider
 * size and draws the first panel.
 */
using UnityEngine;

public class SelectPanel : MonoBehaviour {
	/// <summary>
	/// Drops the neighbour, data and sprite references; after this, any member that reads
	/// PanelData, ClassObject or PanelObject would hit null.
	/// </summary>
	public void UnLoad()
	{
		LeftPanel = null;
		RightPanel = null;
		UpPanel = null;
		DownPanel = null;
		PanelData = null;
		ClassObject = null;
		PanelObject = null;
	}

    /// <summary>
    /// Indexed by PanelData.WayIndex through GetPanelSpriteName, so WayIndex must lie in 0..10.
    /// </summary>
    static string[] panelSpriteName = new string[] {
        "panel_two",
        "panel_three_a",
        "panel_three_b_01",
        "panel_three_b_02",
        "panel_four_a",
        "panel_four_c_01",
        "panel_four_c_02",
        "panel_four_b_01",
        "panel_four_d_01",
        "panel_four_b_02",
        "panel_four_d_02",
    };
    /// <summary>
    /// The four class sprite tables and classColor each hold five entries in the same order, so one
    /// PANEL_ACTION_CLASS value cast to byte (0..4) picks matching entries across all of them.
    /// </summary>
    static string[] classSpriteName = new string[] {
        "panel_sword",
        "panel_lance",
        "panel_bow",
        "panel_magic",
		"panel_recover",
    };
    static string[] classSpriteNameSelected = new string[] {
        "panel_sword_select",
        "panel_lance_select",
        "panel_bow_select",
        "panel_magic_select",
		"panel_recover_select",
    };
    /// <summary>
    /// Chosen by the isConnected setter instead of the selected names when
    /// m_EnablePanelDifferCounter is set.
    /// </summary>
    static string[] classSpriteNameDiffer = new string[] {
        "panel_sword_counter",
        "panel_lance_counter",
        "panel_bow_counter",
        "panel_magic_counter",
		"panel_recover_select",
    };
    static Color[] classColor = new Color[] {
        Color.red,
        Color.yellow,
        Color.cyan,
        Color.magenta,
		Color.green,
    };

	public Panel PanelData = null;
	public Panel NextPanelData = null; // 追加Panelをここに一時蓄積。次のPopPanelで元に戻す。
	public UISprite ClassObject = null;
	public UISprite PanelObject = null;

	/// <summary>
	/// Copied from PanelData.LockCancelTurn on every PopPanel.
	/// </summary>
	public int CheckNum = -1;

    bool mb_Connected = false;
    bool mb_Dragging = false;
    public bool isDragging {
        get { return mb_Dragging; }
        set { mb_Dragging = value; }
    }
    /// <summary>
    /// Setting this swaps the class sprite and resizes the box collider. For example, with
    /// collScale (2,2,1) and a selected collision scale of 1.5, the box becomes (3,3,1.5); clearing
    /// it uses scale 1 and restores (2,2,1). PanelData and ClassObject must be set before it is
    /// assigned.
    /// </summary>
    public bool isConnected {
        get { return mb_Connected; }
        set {
            mb_Connected = value;
            float scale;
            if (value) {
                scale = GlobalDefines.SelectPanelBattleSelectedCollisionScale;
                if (m_EnablePanelDifferCounter) {
                    ClassObject.spriteName = GetClassSpriteNameDiffer(PanelData.CharacterClass);
                } else {
                    ClassObject.spriteName = GetClassSpriteNameSelected(PanelData.CharacterClass);
                }
            } else {
                scale = 1.0f;
                ClassObject.spriteName = GetClassSpriteName(PanelData.CharacterClass);
            }
            // The size is computed from collScale captured in Init and not from the current size,
            // so repeated assignments do not compound.
            BoxCollider bc = collider as BoxCollider;
            if (bc) {
                bc.size = collScale * scale;
            }
        }
    }
    public void PlaySelectEffect() {
        Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelConnect);
    }

    /// <summary>
    /// homePosition and homeScale are captured when a field drag starts and restored by
    /// ReleaseDragging; collScale is the collider size from Init; classObjectBaseScale is the
    /// pixel-based icon scale from UpdatePanel.
    /// </summary>
    Vector3 homePosition = new Vector3(0, 0, 0);
    Vector3 homeScale = new Vector3(1, 1, 1);
    Vector3 collScale = new Vector3(1, 1, 1);
    Vector3 classObjectBaseScale = new Vector3(1, 1, 1);

	public bool isSpPanel = false;  // SPパネルかどうか
	public ParticleSystem m_SpParticle = null;	// 発光エフェクト

	/// <summary>
	/// Set by PopPanel when SelectPanelManager reports the last quest.
	/// </summary>
	public bool mb_Used = false; // 使用済パネルはtrue

	public bool mb_MoveRandom = false;

    /// <summary>
    /// Doubly linked neighbours forming the panel row; MoveToLeftEnd rewires them.
    /// </summary>
    public SelectPanel LeftPanel = null;
    public SelectPanel RightPanel = null;
    public SelectPanel UpPanel = null;
    public SelectPanel DownPanel = null;

    /// <summary>
    /// Scale and collider size are read before anything alters them. LookAt then faces the
    /// transform toward world -Z with world down as its up axis, and PopPanel loads the first data.
    /// </summary>
    public void Init() {
        homeScale = transform.localScale;
        BoxCollider bc = collider as BoxCollider;
        if (bc) {
            collScale = bc.size;
        }

        transform.LookAt(transform.position - Vector3.forward, -Vector3.up);

        PopPanel();
    }

	/// <summary>
	/// Refreshed from SelectPanelManager by AddSelectedPanel and UpdateClassPanel just before the
	/// isConnected setter reads it.
	/// </summary>
	private bool m_EnablePanelDifferCounter = false;

    /// <summary>
    /// Acts only in a tutorial quest that is not yet cleared, and changes state only while
    /// selection is allowed. Example: with LockCancelTurn 3 and turnCount 1, the panel is locked
    /// and its collider turned off; once turnCount reaches 3, it is unlocked and the collider is
    /// turned back on. The colours are then repainted to match the lock state and mode.
    /// </summary>
    void LateUpdate() {
		if( PanelData == null ||
			Singleton<SelectPanelManager>.Instance == null )
		{
			return;
		}
		if( !ClientData.GetQuestClearFlag( ClientData.m_SelectedQuest.flag_no ) &&
			ClientData.IsTutorialQuest() )
		{
			if( PanelData.LockCancelTurn > Singleton<SelectPanelManager>.Instance.turnCount )
			{
				if( Singleton<SelectPanelManager>.Instance.CanSelect() )
				{
					PanelData.Lock = true;
					if( collider.enabled )
					{
						collider.enabled = false;
					}
				}
			}
			else if( PanelData.LockCancelTurn <= Singleton<SelectPanelManager>.Instance.turnCount &&
				PanelData.Lock )
			{
				if( Singleton<SelectPanelManager>.Instance.CanSelect() )
				{
					PanelData.Lock = false;
					if( !collider.enabled )
					{
						collider.enabled = true;
					}
				}
			}
			if( Singleton<SelectPanelManager>.Instance.CanSelect() )
			{
				if( PanelData.Lock )
				{
					if( IsFieldMode() )
					{
						ClassObject.color = GlobalDefines.SelectPanelFieldClassDisableColor;
						PanelObject.color = GlobalDefines.SelectPanelFieldWayDisableColor;
					}
					else
					{
						ClassObject.color = GlobalDefines.SelectPanelBattleClassDisableColor;
						PanelObject.color = GlobalDefines.SelectPanelBattleWayDisableColor;
					}
				}
				else
				{
					if( IsFieldMode() )
					{
						ClassObject.color = GlobalDefines.SelectPanelFieldClassNormalColor;
						PanelObject.color = GlobalDefines.SelectPanelFieldWayNormalColor;
					}
					else
					{
						ClassObject.color = GlobalDefines.SelectPanelBattleClassNormalColor;
						PanelObject.color = GlobalDefines.SelectPanelBattleWayNormalColor;
					}
				}
			}
		}
    }

    /// <summary>
    /// Takes the staged NextPanelData first. Otherwise it draws from the deck, unless PanelCopyFlg
    /// is set, in which case the current PanelData is kept. It then sets the SP state, redraws,
    /// moves to the row's left end and turns the collider off if the data is locked; the collider
    /// is turned back on in ReleaseDragging or by the tutorial unlock in LateUpdate.
    /// </summary>
    public void PopPanel() {
		if( NextPanelData != null )
		{
			PanelData = NextPanelData;
			NextPanelData = null;
		}
		else
		{
			if( !Singleton<BattleManager>.Instance.PanelCopyFlg )
			{
				PanelData = Singleton<PanelDeck>.Instance.PopPanel();
			}
		}

		CheckNum = PanelData.LockCancelTurn;

		if( Singleton<PanelSkillManager>.Instance.GetSpPanelFlag() )
		{
			isSpPanel = true;
			CreateSpEffect();
		}
		else
		{
			isSpPanel = false;
			if( m_SpParticle != null )
			{
				// The effect object is hidden and stopped but kept, so CreateSpEffect can reuse
				// it.
				m_SpParticle.gameObject.SetActiveRecursively(false);
				m_SpParticle.gameObject.SetActive(false);
				m_SpParticle.Stop();
			}
		}

        UpdatePanel();

        MoveToLeftEnd();

		if( PanelData.Lock )
		{
			collider.enabled = false;
		}

		if( Singleton<SelectPanelManager>.Instance.IsLastQuest() )
		{
			mb_Used = true;	// ラストパネルは使用済
			Singleton<GameManager>.Instance.UpdateScreenMask();
		}

    }

	/// <summary>
	/// Instantiates the shine effect only on first use and parents it to the panel so it follows
	/// the panel; later calls just reactivate and play it.
	/// </summary>
	public void CreateSpEffect()
	{
		if( m_SpParticle == null )
		{
			GameObject newEffect = Object.Instantiate( AssetLoader.Load("Prefab/ParticleEffects/ef_shine_03") ) as GameObject;
			m_SpParticle = newEffect.GetComponent<ParticleSystem>();
			m_SpParticle.transform.position = gameObject.transform.position;
			m_SpParticle.gameObject.transform.parent = gameObject.transform;
		}
		
		m_SpParticle.gameObject.SetActiveRecursively(true);
		m_SpParticle.Play();
	}

    /// <summary>
    /// outerUV times the texture size gives the sprite's pixel size. For example, a UV width of
    /// 0.25 on a 256-pixel texture gives 64, which is then multiplied by
    /// SelectPanelClassSpriteScale.x. Without a texture, the raw UV fractions are used. The result
    /// is kept in classObjectBaseScale for SetClassObjectPositionAndScale.
    /// </summary>
    public void UpdatePanel() {
        PanelObject.spriteName = GetPanelSpriteName(PanelData.WayIndex);
        ClassObject.spriteName = GetClassSpriteName(PanelData.CharacterClass);

        Rect r = ClassObject.outerUV;
        Texture tex = ClassObject.mainTexture;
        if (tex != null) {
            r.width *= tex.width;
            r.height *= tex.height;
        }
        Vector3 scale = GlobalDefines.SelectPanelClassSpriteScale;
        scale.x *= r.width;
        scale.y *= r.height;
        classObjectBaseScale = scale;
        ClassObject.gameObject.transform.localScale = scale;
    }

    public bool IsFieldMode() {
        return Singleton<SelectPanelManager>.Instance.IsFieldMode();
    }

    /// <summary>
    /// Only recolours the panel; no input or data state changes.
    /// </summary>
    public void ChangeMode(bool isFieldMode) {
        if (Singleton<SelectPanelManager>.Instance.CanSelect()) {
            OnEnableSelect(isFieldMode);
        }
        else {
			OnDisableSelect(isFieldMode);
        }
    }

    /// <summary>
    /// In field mode the level view is always recentred on the current cell, but a drag starts only
    /// while Party.Soul is above zero.
    /// </summary>
    void OnButtonDown(CursorManager cursor) {
        if (Singleton<SelectPanelManager>.Instance.CanSelect() == false) {
            return;
        }

        if (Singleton<SelectPanelManager>.Instance.IsFieldMode()) {
            Singleton<LevelPanelManager>.Instance.MoveCenter(Singleton<LevelCellManager>.Instance.CurrentX,
                                                             Singleton<LevelCellManager>.Instance.CurrentY,
                                                             true);
            if (Party.Soul > 0) {
                OnButtonDownField(cursor);
            }
        }
        else {
            OnButtonDownBattle(cursor);
        }
    }

    void OnButtonUpDragging(CursorManager cursor) {
        if (Singleton<SelectPanelManager>.Instance.CanSelect() == false) {
            return;
        }

        if (Singleton<SelectPanelManager>.Instance.IsFieldMode()) {
            OnButtonUpDraggingField(cursor);
        }
        else {
            OnButtonUpDraggingBattle(cursor);
        }
    }

    void OnButtonHoldDragging(CursorManager cursor) {
        if (Singleton<SelectPanelManager>.Instance.CanSelect() == false) {
            return;
        }

        if (Singleton<SelectPanelManager>.Instance.IsFieldMode()) {
            OnButtonHoldDraggingField(cursor);
        }
        else {
            OnButtonHoldDraggingBattle(cursor);
        }
        // Cleared after every hold-drag frame that passes the CanSelect check, in either mode.
        Singleton<LevelPanelManager>.Instance.RestoreMoveBossFinishMove = false;
    }

    /// <summary>
    /// Home position and scale are saved before the panel is enlarged, so ReleaseDragging can undo
    /// the enlargement exactly.
    /// </summary>
    void OnButtonDownField(CursorManager cursor) {
        if (mb_Dragging == false) {
			homePosition = transform.position;
			homeScale = transform.localScale;
            cursor.AddDragObject(gameObject);
            mb_Dragging = true;

			transform.localScale *= GlobalDefines.SelectPanelFieldSelectedScale;

			ClassObject.color = GlobalDefines.SelectPanelFieldClassSelectedColor;
			PanelObject.color = GlobalDefines.SelectPanelFieldWaySelectedColor;

			CreatePressEffect();
        }
    }

    /// <summary>
    /// Reached only from the field paths, so it restores the field colours; it also turns the
    /// collider back on.
    /// </summary>
    private void ReleaseDragging(CursorManager cursor) {
        Singleton<LevelPanelManager>.Instance.ResetGuidObject();
        cursor.RemoveDragObject(gameObject);
        mb_Dragging = false;
        transform.position = homePosition;
        transform.localScale = homeScale;

        ClassObject.color = GlobalDefines.SelectPanelFieldClassNormalColor;
        PanelObject.color = GlobalDefines.SelectPanelFieldWayNormalColor;
		collider.enabled = true;
    }

	public void CreatePressEffect()
	{
		Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDPanelSelect );
	}
	
    /// <summary>
    /// A move is committed only when the release ray hits this same panel. The order is: passive
    /// skills, level cell update, soul change, move-phase panel skills, staging of the next panel,
    /// turn progress, then PopPanel to replace the data. With either soul-step skill, Soul changes
    /// by -num when num is positive; otherwise it changes by +1 unless GetLifeSoulFree is true.
    /// </summary>
    void OnButtonUpDraggingField(CursorManager cursor) {
        if (mb_Dragging) {
            ReleaseDragging(cursor);
            if (cursor.IsRayHit) {
                SelectPanel how = cursor.RayHit.collider.gameObject.GetComponent<SelectPanel>();
                if (how == this) {
					if( Singleton<TutorialManager>.Instance != null )
					{
						TutorialManager.m_TutoDialog.ClickOK();
					}
					PassiveSkillManager.PanelSelect_Field(ref how);
					
					// パネル移動時のエフェクト再生
					Singleton<ParticleManager>.Instance.PlayEffectMovePanelSelect(transform.position);
					
                    Singleton<LevelPanelManager>.Instance.UpdateLevelCellAndSetCurrent(PanelData);

                    if (PassiveSkillManager.FindPartySkill(PassiveSkillManager.PassiveSkillType.SOUL_STEP) ||
                        PassiveSkillManager.FindPartySkill(PassiveSkillManager.PassiveSkillType.SOUL_STEP_AND_SOUL_GET)) {
                        int num = PassiveSkillManager.GetSoulStepAndSoulGetNum();
                        if (num > 0) {
                            Party.FluctuationSoul(-num);
                            UICounterFactory.SoulSubCreate(-num, false);
                        }
                    }
                    else if (!PassiveSkillManager.GetLifeSoulFree()) {
                        Party.FluctuationSoul(1);
                        UICounterFactory.SoulSubCreate(1, false);
                    }

					int sp = how.isSpPanel ? 1 : 0;

					Singleton<PanelSkillManager>.Instance.ExecPanelSkill( PanelSkillManager.SkillPhase.MOVE, sp, 1 );

					int lifeHeal = Singleton<PanelSkillManager>.Instance.m_LimitLifeRecoverFixNum;
					if( lifeHeal > 0 )
					{
						Party.HealLifeSkill( lifeHeal, true );
					}

                    // Staging comes before PopPanel so that PopPanel consumes it. PanelCopyFlg is
                    // read by SetNextPanel and PopPanel first and only then cleared.
                    SetNextPanel();
					
					Singleton<ActiveSkillManager>.Instance.ProgressTurn( false );
					Singleton<PanelSkillManager>.Instance.ProgressTurn( false );

					PopPanel();

					Singleton<BattleManager>.Instance.PanelCopyFlg = false;

					Singleton<LevelPanelManager>.Instance.ResetGuidObject();

					// Cycles through 0..6: the increment that reaches 7 resets the count to 0.
					Singleton<LevelPanelManager>.Instance.hitMoveCount++;
					if( Singleton<LevelPanelManager>.Instance.hitMoveCount > 6 )
					{
						Singleton<LevelPanelManager>.Instance.hitMoveCount = 0;
					}

					Singleton<CommentManager>.Instance.Action_MovePhase();
					Singleton<PanelSkillManager>.Instance.ProgressFieldPhaseLast();

					UnloadUnusedAssets();

					if( ClientData.IsTutorialQuest() )
					{
						Singleton<SelectPanelManager>.Instance.AddTurnCount();
					}
                }
            }
        }
    }

    /// <summary>
    /// While the pointer is over this panel, it is marked as current. Over another panel, this drag
    /// is released and OnButtonDown is sent to that panel, which hands the drag over.
    /// </summary>
    void OnButtonHoldDraggingField(CursorManager cursor) {
        if (cursor.IsRayHit) {
            SelectPanel how = cursor.RayHit.collider.gameObject.GetComponent<SelectPanel>();
            if (how != null) {
                if (how == this)
				{
					Singleton<LevelPanelManager>.Instance.SelectCurrent(this);
				}
                else
                {
					ReleaseDragging( cursor );
					how.gameObject.SendMessage( "OnButtonDown", cursor, SendMessageOptions.DontRequireReceiver );
                }
            }
        }
    }

    /// <summary>
    /// A drag starts only if the manager accepts this panel as the first in the chain; the
    /// isConnected setter updates the sprite and collider either way.
    /// </summary>
    void OnButtonDownBattle(CursorManager cursor) {
        if (mb_Dragging == false) {
            isConnected = Singleton<SelectPanelManager>.Instance.AddFirstSelectedPanel(this);
			
            if (mb_Connected) {
                cursor.AddDragObject(gameObject);
                mb_Dragging = true;
            }
        }
    }

    /// <summary>
    /// A release has three outcomes. In an uncleared tutorial, a chain whose length differs from
    /// the active panel count clears the chain and raises the tutorial error event. A release over
    /// a panel or the manager sends the chain. Anything else clears the chain.
    /// </summary>
    void OnButtonUpDraggingBattle(CursorManager cursor) {
        if (mb_Dragging) {
            cursor.RemoveDragObject(gameObject);
            mb_Dragging = false;

			if( !ClientData.GetQuestClearFlag( ClientData.m_SelectedQuest.flag_no ) &&
				ClientData.IsTutorialQuest() &&
				!Singleton<SelectPanelManager>.Instance.TutorialEnd &&
				Singleton<SelectPanelManager>.Instance.selectedPanelNum != Singleton<SelectPanelManager>.Instance.GetActivePanelNum() )
			{
				Singleton<SelectPanelManager>.Instance.ClearSelectedPanels();
				Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelDisconnect);
				Singleton<BattleManager>.Instance.InitPanelData();
				ClearSelectedCurrentPosition();
				Singleton<BattleManager>.Instance.m_Chain.FadeOut( false );
				Singleton<BattleManager>.Instance.ChangeSeqToTutorialEvent_ForTuto( Singleton<TutorialManager>.Instance.TutorialEvent_Error );
				return;
			}
			else if( cursor.IsRayHit )
			{
				if( cursor.RayHit.collider.gameObject.GetComponent<SelectPanel>() != null
					|| cursor.RayHit.collider.gameObject.GetComponent<SelectPanelManager>() != null )
				{
					Singleton<SelectPanelManager>.Instance.SendSelectedPanels();
					Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelSend);
					if( ClientData.IsTutorialQuest() )
					{
						Singleton<SelectPanelManager>.Instance.AddTurnCount();
					}
					Singleton<SelectPanelManager>.Instance.DisableSelect();
					ClearSelectedCurrentPosition();
					UnloadUnusedAssets();
					// The player UI is turned on only when no chain is counted (m_CurrentChain
					// below 1).
					if( Singleton<BattleManager>.Instance.m_Chain.m_CurrentChain < 1 )
					{
						Singleton<UIStatusManager>.Instance.SetPlayerUIEnable( true );
					}

					return;
				}
			}
			Singleton<SelectPanelManager>.Instance.ClearSelectedPanels();
			Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelDisconnect);
			Singleton<BattleManager>.Instance.m_Chain.FadeOut( false );
			// Panel data is left untouched while TimeStopFlg is set.
			if( !Singleton<BattleManager>.Instance.TimeStopFlg )
			{
				Singleton<BattleManager>.Instance.InitPanelData();
			}
        }
    }

	public void UnloadUnusedAssets()
	{
	}

    /// <summary>
    /// The counter flag is refreshed first because the isConnected setter reads it to pick the
    /// sprite.
    /// </summary>
    public void AddSelectedPanel() {
		m_EnablePanelDifferCounter = Singleton<SelectPanelManager>.Instance.EnablePanelDifferCounter();
        isConnected = Singleton<SelectPanelManager>.Instance.AddSelectedPanel(this);

    }

    public void UpdateClassPanel() {
		m_EnablePanelDifferCounter = Singleton<SelectPanelManager>.Instance.EnablePanelDifferCounter();
		// Assigning the property to itself reruns the setter, which redraws the class sprite with
		// the refreshed counter flag.
		isConnected = isConnected;
    }

    /// <summary>
    /// The depth is replaced with the class icon's z, so the chain points sit at icon depth rather
    /// than at the hit surface.
    /// </summary>
    void AddSelectedCurrentPosition(Vector3 pos) {
        Vector3 cpos = pos;
        cpos.z = GetClassIconPosition().z;
        Singleton<SelectPanelManager>.Instance.AddSelectedCurrentPosition(cpos);
    }

    void ClearSelectedCurrentPosition() {
        Singleton<SelectPanelManager>.Instance.ClearSelectedCurrentPosition();
    }

    /// <summary>
    /// Each frame, any panel under the ray is offered to the chain. The pointer position is tracked
    /// only over a panel or the manager and cleared elsewhere, and the chain is then sent to
    /// SelectPanelManager.
    /// </summary>
    void OnButtonHoldDraggingBattle(CursorManager cursor) {
        if (cursor.IsRayHit) {
			SelectPanel how = cursor.RayHit.collider.gameObject.GetComponent<SelectPanel>();
			if( how != null ) {
				how.AddSelectedPanel();
			}

			SelectPanelManager how2 = cursor.RayHit.collider.gameObject.GetComponent<SelectPanelManager>();
            if (how != null || how2 != null) {
                AddSelectedCurrentPosition(cursor.RayHit.point);
            }
            else {
                ClearSelectedCurrentPosition();
            }
        }
        else {
            ClearSelectedCurrentPosition();
        }
        Singleton<SelectPanelManager>.Instance.SendBattlePanels();
    }

    /// <summary>
    /// Unlinks this panel, walks left to the end and inserts it there. Example: for A-B-C with this
    /// = B, A.Right becomes C and C.Left becomes A; the walk from A stops at A; then A.Left = B,
    /// B.Right = A and B.Left = null, giving B-A-C. A panel that is already leftmost is not
    /// relinked.
    /// </summary>
    void MoveToLeftEnd() {
        if (LeftPanel != null) {
            LeftPanel.RightPanel = RightPanel;
            if (RightPanel != null) {
                RightPanel.LeftPanel = LeftPanel;
            }

            SelectPanel how = this;
            while (how.LeftPanel != null) {
                how = how.LeftPanel;
            }
            if (how != this) {
                how.LeftPanel = this;

                RightPanel = how;
                LeftPanel = null;
            }
        }

        Singleton<SelectPanelManager>.Instance.MoveToLeftEnd(this);
    }

    public void OnEnableSelect(bool isFieldMode) {
        if (isFieldMode) {
            ClassObject.color = GlobalDefines.SelectPanelFieldClassNormalColor;
            PanelObject.color = GlobalDefines.SelectPanelFieldWayNormalColor;
        }
        else {
            ClassObject.color = GlobalDefines.SelectPanelBattleClassNormalColor;
            PanelObject.color = GlobalDefines.SelectPanelBattleWayNormalColor;
        }
    }

    public void OnDisableSelect(bool isFieldMode) {
        if (isFieldMode) {
            ClassObject.color = GlobalDefines.SelectPanelFieldClassDisableColor;
            PanelObject.color = GlobalDefines.SelectPanelFieldWayDisableColor;
        }
        else {
            ClassObject.color = GlobalDefines.SelectPanelBattleClassDisableColor;
            PanelObject.color = GlobalDefines.SelectPanelBattleWayDisableColor;
        }
    }

    /// <summary>
    /// The scale argument blends from the field sprite scale at 0 to the battle scale at 1 (0.5
    /// gives the midpoint). Connected panels also pulse with a sine over time, and the result
    /// multiplies classObjectBaseScale.
    /// </summary>
    public void SetClassObjectPositionAndScale(Vector3 pos, float scale) {
        ClassObject.gameObject.transform.localPosition = pos;
        scale = GlobalDefines.SelectPanelFieldClassSpriteScale * (1.0f - scale) +
                GlobalDefines.SelectPanelBattleClassSpriteScale * scale;
        if (mb_Connected) {
            scale = scale *
                    (GlobalDefines.SelectPanelBattleClassSpriteSelectedScale +
                     GlobalDefines.SelectPanelBattleClassSpriteSelectedScaleAmp * Mathf.Sin(Time.time * GlobalDefines.SelectPanelBattleClassSpriteSelectedScaleFreq));
        }
        ClassObject.gameObject.transform.localScale = classObjectBaseScale * scale;
    }

    public Vector3 GetClassIconPosition() {
        return ClassObject.transform.position;
    }

    /// <summary>
    /// The table lookups below have no range check; an index outside a table throws.
    /// </summary>
    string GetPanelSpriteName(int index) {
        return panelSpriteName[index];
    }

    string GetClassSpriteName(GlobalDefines.PANEL_ACTION_CLASS chrClass) {
        return classSpriteName[(byte)chrClass];
    }

    string GetClassSpriteNameSelected(GlobalDefines.PANEL_ACTION_CLASS chrClass) {
        return classSpriteNameSelected[(byte)chrClass];
    }
    string GetClassSpriteNameDiffer(GlobalDefines.PANEL_ACTION_CLASS chrClass) {
        return classSpriteNameDiffer[(byte)chrClass];
    }


    public Color GetClassColor(GlobalDefines.PANEL_ACTION_CLASS chrClass) {
        return classColor[(byte)chrClass];
    }

    /// <summary>
    /// Same colour lookup, using the current PanelData's class.
    /// </summary>
    public Color GetClassColor() {
        return classColor[(byte)PanelData.CharacterClass];
    }

	/// <summary>
	/// Marks the panel as SP and shows the effect without drawing new data.
	/// </summary>
	public void ChangeSpPanel()
	{
		isSpPanel = true;
		CreateSpEffect();

		UpdatePanel();
	}

	/// <summary>
	/// With PanelCopyFlg set, the current data is staged so the same panel returns; otherwise a
	/// deck panel is staged only if none is staged already.
	/// </summary>
	public void SetNextPanel()
	{
		if( Singleton<BattleManager>.Instance.PanelCopyFlg )
		{
			// 一度パネルをリセットすると次のパネルを探さなくなるためセットしておく
			NextPanelData = PanelData;	
		}
		else
		{
			if( NextPanelData == null )
			{
				NextPanelData = Singleton<PanelDeck>.Instance.PopPanel();
			}
		}
	}

	/// <summary>
	/// Changes the staged data first, so the change shows on the panel that appears next; otherwise
	/// it changes the current data. Sprites are not redrawn here.
	/// </summary>
	public void ChangeClass( GlobalDefines.PANEL_ACTION_CLASS actClass )
	{
		if( NextPanelData != null )
		{
			NextPanelData.CharacterClass = actClass;
		}
		else if( PanelData != null )
		{
			PanelData.CharacterClass = actClass;
		}
	}
}
