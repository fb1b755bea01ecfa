/*
 * Runs the field-object phase as a per-frame state machine held in FieldEvent. When the game state
 * changes to the field-object state, the registered handler installs StartFieldObjectHandler and
 * enables the component, and Update then invokes FieldEvent every frame. Each handler either
 * returns unchanged so it runs again next frame, or installs the next handler, so a flow such as
 * stairs, dialog, network request, fade and scene reload spreads over many frames. Most flows end
 * in ChangeStatusField, which sets the game state back to the field and disables the manager. The
 * trap, gold and experience handlers share m_Step to act once and then finish on the following
 * frame.
 */
using UnityEngine;

/// <summary>
/// フィールド中のオブジェクトの管理.
/// </summary>
public sealed class FieldObjectManager : Singleton<FieldObjectManager> {
	
	/// <summary>
	/// 次のクエスト.
	/// </summary>
	public MasterDataRTD.QuestMaster	NextQuest = null;
	/// <summary>
	/// ダイアログのオブジェクト.
	/// </summary>
	public GameObject				Dialog = null;
	/// <summary>
	/// Cached from Dialog in StairsStartHandler; the dialog-wait, next-floor and back-to-field
	/// handlers read it, so they may only run after that handler has shown the dialog.
	/// </summary>
	private UIDiscoverDialog		DiscoverDialog = null;


	/// <summary>
	/// デリゲート.
	/// </summary>
	private delegate void EventHandler();


	/// <summary>
	/// フィールド中のメインイベント.
	/// 通常はClearFieldEvent()の時と同じで何もしない.
	/// こちらの変数を変更することでゲームの進行を行う.
	/// フィールドの状態変更時に動くイベントを受け取るEventHandlerを入れればいい.
	/// 初期化で入力に関するイベントをここに入力する.
	/// オブジェクトの処理はコードを短くしたいのでUpdateで行う.
	/// </summary>
	private EventHandler	FieldEvent { get; set; }
	/// <summary>
	/// スクリプトを動かすかどうか.
	/// </summary>
	public bool				Active { get { return enabled; } set { enabled = value; } }


	/// <summary>
	/// 説得時の処理用のステップ.
	/// </summary>
	private int				m_Step = 0;

	//＜経験値玉.
	/// <summary>
	/// 出現位置.
	/// </summary>
	[SerializeField]
	public Vector3 m_ExpEveSize;
	/// <summary>
	/// メインカメラ.
	/// </summary>
	[SerializeField]
	public Camera m_CameraMain;
	/// <summary>
	/// UIカメラ.
	/// </summary>
	[SerializeField]
	public Camera m_CameraUI;
	//＞
	
	
	void Start () {
		// Starts idle: an empty event and a disabled component, until the registered state-change
		// handler turns the manager on.
		FieldEvent = delegate(){};
		Active = false;
		// Registers the handler to run whenever the game enters the field-object state.
		AppSingleton<GameStatusManager.StatusManager>.Instance.AddChangeGameStateHandler(GameStatusManager.GameState.GameStateFieldObject, ChangeGameStateFieldObjectHandler);
	}
	
	
	void Update () {
		// Active is the component's enabled flag, so FieldEvent runs once per frame only while the
		// manager is on.
		if (Active && FieldEvent != null) {
			FieldEvent();
		}
	}
	

	/// <summary>
	/// フィールドマネージャーを完全に止める.
	/// </summary>
	private void ClearFieldEvent() {
		FieldEvent = delegate(){};
		Active = false;
	}

	/// <summary>
	/// 状態変更時のフィールド中に動くイベント.
	/// </summary>
	/// <param name="oldState"></param>
	public void ChangeGameStateFieldObjectHandler( GameStatusManager.GameState oldState ) {
		// Player selection is disabled before the per-frame flow starts.
		Singleton<SelectPanelManager>.Instance.DisableSelect();
		FieldEvent = StartFieldObjectHandler;
		Active = true;
	}

	/// <summary>
	/// フィールドオブジェクトがあるかどうかを調べる.
	/// </summary>
	public void StartFieldObjectHandler() {
		// With no current enemy, nothing is on the cell: progress is saved and the game returns to
		// the field at once. Otherwise the handling depends on the quest system type.
		Enemy enemy = Singleton<EnemyManager>.Instance.GetCurrentEnemy();
		if (enemy != null) {
			GlobalDefines.E_QUEST_SYSTEM_TYPE type = Singleton<GameManager>.Instance.questSytemType;
			switch( type )
			{
			//＜冒険の書.
			case GlobalDefines.E_QUEST_SYSTEM_TYPE.DvG:
				StartFieldObjectHandler_DvG();
				break;
			//＞
			default:
				//＜RTD.
				StartFieldObjectHandler_RTD();
				//＞
				break;
			}//switch
		} else {
			SaveDataManager.SaveFuncGameRestore(false);
			ChangeStatusField();
		}
	}

	//＜RTD.
	/// <summary>
	/// フィールドオブジェクトがあるかどうかを調べる.
	/// </summary>
	private void StartFieldObjectHandler_RTD() {
		// Stairs save progress and then open the stairs flow; the skill-select-disabling type
		// opens the moving-panel flow; any other type goes through EliminateCurEnemy, which
		// removes only certain types, and returns to the field in the same frame.
		Enemy enemy = Singleton<EnemyManager>.Instance.GetCurrentEnemy();
		switch (enemy.Type) {
		
		case GlobalDefines.onStairsEnemyType:
			//フラグを立てるのでゲーム終了(保存が多いので少なくできると良い)を挿む.
			SaveDataManager.SaveFuncGameRestore(false);
			FieldEvent = StairsStartHandler;
			break;
		
		case GlobalDefines.desableSkillSelectEnemyType:
			FieldEvent = MovingPanelStartHandler;
			break;
		
		default:
			EliminateCurEnemy();
			ChangeStatusField();
			break;
		}
	}
	//＞

	//＜冒険の書.
	/// <summary>
	/// フィールドオブジェクトがあるかどうかを調べる.
	/// </summary>
	private void StartFieldObjectHandler_DvG() {
		//終了待ち.
		FieldEvent = DvG_Handler_WaitPanelAnimation;
	}

	//終了待ち.
	private void DvG_Handler_WaitPanelAnimation() {
		// While the enemy is stairs or not a field object and its symbol has not ended, the method
		// returns without changing FieldEvent, so the check repeats on the next frame.
		Enemy enemy = Singleton<EnemyManager>.Instance.GetCurrentEnemy();
		if( enemy != null ){
			if( enemy.Type == GlobalDefines.onStairsEnemyType
				|| ! enemy.IsFieldObject() ){
				var symbol = enemy.m_SymbolObj;
				if( symbol != null ){
					if( ! symbol.IsEnd() ){
						return;
					}
				}
			}
		}

		//マネージャーを無効にして、フィールドへ遷移.
		switch ( enemy.Type ) {
		// Trap and gold reset m_Step to 0 before installing their handlers, because those handlers
		// act only on step 0. The default case starts a battle and clears the event without
		// setting the game state to the field.
		case GlobalDefines.onStairsEnemyType:
			//フラグを立てるのでゲーム終了(保存が多いので少なくできると良い)を挿む.
			SaveDataManager.SaveFuncGameRestore(false);
			FieldEvent = StairsStartHandler;
			break;
		case GlobalDefines.desableSkillSelectEnemyType:
			FieldEvent = MovingPanelStartHandler;
			break;
		case GlobalDefines.trapPanelType_DvG:
			BattleManager.ShowDvGTextUI( enemy );
			m_Step = 0;
			FieldEvent = MineStartHandler;
			break;
		case GlobalDefines.goldPanelType_DvG:
			BattleManager.ShowDvGTextUI( enemy );
			m_Step = 0;
			FieldEvent = GoldStartHandler;
			break;
		case GlobalDefines.expPanelType_DvG:
			if( enemy != null ){
				enemy.Killed();
			}
			ChangeStatusField();
			break;
		default:
			BattleManager.ShowDvGTextUI( enemy );
			Singleton<LevelPanelManager>.Instance.ChangeStateToBattle();
			ClearFieldEvent();
			break;
		}
	}
	//＞
	
	
	/// <summary>
	/// 階段と接触時イベント.
	/// </summary>
	public void StairsStartHandler() {
		//RTDのみ.
		MasterDataRTD.QuestMaster[] quest = ClientData.GetQuestMaster();

		//中間テーブルを読み込んで、次のダンジョンのデータをピックアップする.

		//QuestIDを取得する.
		int questID = -1;		//グローバルクエストID.
		// The quest ID comes from the drop_id of the arrangement entry that the stairs cell points
		// to; without a stairs enemy or a cell it stays -1.
		Enemy enemy = Singleton<EnemyManager>.Instance.GetCurrentEnemy();
		if (enemy != null) {
			if (enemy.Type == GlobalDefines.onStairsEnemyType ) {
				LevelCell cell = Singleton<LevelCellManager>.Instance.GetLevelCell( enemy.CellIndexX, enemy.CellIndexY );
				if( cell != null ){
					questID = ClientData.m_EnemyArrange.enemies[ cell.CellData.EnemyUnitID ].drop_id;
				}
			}//if
		}

		// Linear search: the first quest whose id matches is used, and NextQuest stays null when
		// none matches.
		NextQuest = null;
		for ( int i = 0; i < quest.Length; i++) {
			if (quest[i].id == questID) {
				NextQuest = quest[i];
				break;
			}
		}

		//次のクエストがなかったら帰る.
		if( NextQuest != null ){
			//ダイアログ表示.
			Dialog.SetActiveRecursively(true);
			// Stored so the following handlers can poll the dialog's button and isFinish.
			DiscoverDialog = Dialog.GetComponent<UIDiscoverDialog>();
			DiscoverDialog.Init( questID );
			FieldEvent = StairsDialogWaitHandler;
		}else{
			//＜RTD.
			//魂の階段は撤去.
			enemy = Singleton<EnemyManager>.Instance.GetCurrentEnemy();
			// Without a next quest the stairs are removed: the stairs' soul cost is taken from the
			// party, shown as a counter, and the enemy is killed, hidden and has its RefCount set
			// to zero.
			if (enemy != null && enemy.Type == GlobalDefines.onStairsEnemyType) {
			//ステージ移行時のみ.
				Party.FluctuationSoul(-enemy.Soul);
				UICounterFactory.SoulSubCreate( -enemy.Soul, false );
				enemy.Killed();
				enemy.SetAlpha(0.0f,0.0f);
				enemy.RefCount = 0;
			}
			//＞

			//現在の位置からフィールドマネージャーの処理を始める.
			SaveDataManager.SaveFuncGameRestore(false);
			ChangeStatusField();
		}
	}

	/// <summary>
	/// 次のクエストへ移動するかの確認.
	/// </summary>
	public void StairsDialogWaitHandler() {
		// None means no answer yet; FieldEvent is left as it is so the dialog is checked again
		// next frame.
		if( DiscoverDialog.button == DlgButton.None ){
			//まだボタンを押してない.
		}else if(DiscoverDialog.button == DlgButton.Ok){
			//階段を上がる処理.
			Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDButtonOK );
			ClientData.m_QuestNextHierarchy = true;
			//＜RTD.
			//魂の階段は撤去.
			Enemy enemy = Singleton<EnemyManager>.Instance.GetCurrentEnemy();
			// On Ok only the soul cost is taken; the stairs enemy is not killed here.
			if (enemy != null && enemy.Type == GlobalDefines.onStairsEnemyType) {
			//通信後はRestoreUpdateしない.
				Party.FluctuationSoul(-enemy.Soul);
				UICounterFactory.SoulSubCreate( -enemy.Soul, false );
			}
			//＞
			FieldEvent = StairsGoNextFloorHandler;
		}else if(DiscoverDialog.button == DlgButton.Cancel){
			//止まる処理.
			Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDButtonOK );
			//＜RTD.
			//魂の階段は撤去.
			Enemy enemy = Singleton<EnemyManager>.Instance.GetCurrentEnemy();
			// On Cancel the soul cost is taken and the stairs are removed, as when no next quest
			// exists.
			if (enemy != null && enemy.Type == GlobalDefines.onStairsEnemyType) {
			//ステージ移行時のみ.
				Party.FluctuationSoul(-enemy.Soul);
				UICounterFactory.SoulSubCreate( -enemy.Soul, false );
				enemy.Killed();
				enemy.SetAlpha(0.0f,0.0f);
				enemy.RefCount = 0;
			}
			//＞
			FieldEvent = StairsBackFieldHandler;
		}
	}

	/// <summary>
	/// ボタンを押したあとの処理.フェードが入ると止められるので先にロード情報だけ作る.
	/// </summary>
	public void StairsGoNextFloorHandler() {

		//ダイアログが終了していたら処理に入る.
		if (!DiscoverDialog.isFinish) {
			// Waits, frame by frame, until the dialog reports it has finished.
			return;
		}

		//次のクエストの情報を読み込んでフェードが終了したら、
		//ゲーム中の処理からゲーム開始の処理に移行するフラグを立ててゲームを再読み込みする.
		Singleton<GameStatus>.Instance.QuestClearBonus();
		// Quest-clear bonus, drop data and quest result are handled once, before the next quest's
		// level data is requested.
		Singleton<DropManager>.Instance.SendDropData();
		ClientData.NowQuestResultSave();

		//次のクエストの情報の読み込み開始.
		Singleton<ComManager>.Instance.GetLevelDataMaster(NextQuest.id, false);
		SaveDataManager.IncrementQuestHierarchyCount();
		//通信が終れば、次のフロアへ移行する.
		FieldEvent = delegate() {
			// Polls each frame until the level data request ends; only then is the next quest set
			// up.
			if (!ComManager.IsEnd()) {
				return;
			}

			//クエストのデータ設定
			ClientData.m_SelectedQuest = NextQuest;
			//パーティの構成を作成.
			ClientData.CreateBattleParty();
			//次のクエストの説明を用意する.
			ClientData.SetupChooseQuest();

			// A return code of 0 fades to black and, once the fade ends, unloads drops, clears
			// asset data and reloads the main game scene for the next floor. Any other code clears
			// the next-floor flag, removes the stairs and returns to the field.
			if( ComManager.GetReturnCode() == 0 ){
				//フィールドのUI消去.
				Singleton<ResidentManager>.Instance.FadeOutColor(GlobalDefines.FadeTime_ToQuest, Color.black, true);
				FieldEvent = delegate() {
					//フェードアウトが終了していたら次の階層に進む.
					if (Singleton<ResidentManager>.Instance.isEffectEnd) {
						//ドロップ情報破棄.
						Singleton<DropManager>.Instance.UnLoad();
	
						//次の階層に移るフラグを立てる.
						ClientData.m_QuestNextHierarchy = true;

						//モデル情報クリア要求.
						Singleton<GameManager>.Instance.ClearAssetBundleData();

						//開始待機フレームカウント変更.
						PlayerData.StartInit();
						// Cleared so the reloaded scene does not use enemy info from this floor.
						ClientData.m_LastGetEnemyInfo = null;
						//再度ゲーム最初から開始させる.
						SceneManager.ChangeScene(GlobalDefines.SCENE_INDEX.MAIN_GAME, false);
						//リセットされないかもしれないので明示的に消す.
						Active = false;
					}
				};
			}else{
				//次の階層に移るフラグを立てない.
				ClientData.m_QuestNextHierarchy = false;
				//現在の階段を削除.
				Enemy enemy = Singleton<EnemyManager>.Instance.GetCurrentEnemy();
				// Only the stairs are removed here, since their soul cost was already taken in the
				// Ok branch.
				if (enemy != null && enemy.Type == GlobalDefines.onStairsEnemyType) {
				//ステージ移行時のみ.
					enemy.Killed();
					enemy.SetAlpha(0.0f,0.0f);
					enemy.RefCount = 0;
				}
				//現在の位置からフィールドマネージャーの処理を始める.
				ChangeStatusField();
			}
		};
	}

	/// <summary>
	/// ボタンを押したあとの処理.
	/// </summary>
	public void StairsBackFieldHandler() {
		//ダイアログが終了していたら処理に入る.
		if (!DiscoverDialog.isFinish) {
			// Same wait as the next-floor handler, then a plain return to the field.
			return;
		}

		//現在の位置からフィールドマネージャーの処理を始める.
		ChangeStatusField();
	}

	/// <summary>
	/// 紙吹雪のイベント.
	/// </summary>
	public void MovingPanelStartHandler() {
		// dropID -1 stays when no enemy, wrong type or no cell; then no panel is placed.
		int dropID = -1;
		Enemy enemy = Singleton<EnemyManager>.Instance.GetCurrentEnemy();
		if (enemy != null) {
			if (enemy.Type == GlobalDefines.desableSkillSelectEnemyType ) {
				LevelCell cell = Singleton<LevelCellManager>.Instance.GetLevelCell( enemy.CellIndexX, enemy.CellIndexY );

				if( cell != null ){
					dropID = ClientData.m_EnemyArrange.enemies[ cell.CellData.EnemyUnitID ].drop_id;
					// drop_id encodes direction in its hundreds and count in its last two digits:
					// 102 gives quantity 3.
					int quantity = (dropID % 100) + 1;
					LevelCell currentCell = Singleton<LevelCellManager>.Instance.CurrentLevelCell;
					Panel panel = new Panel();
					switch (dropID) {
					case 100:
					case 101:
					case 102:
					case 103:
					case 104:
						panel.Way.WayBit = PanelWay.WayType.WayTypeUp;
						for (int i = 0; i < quantity; i++) {
							// Since + binds tighter than <<, the shift is 9 + i*4: for 102 the
							// bits 1<<9, 1<<13 and 1<<17 are added to WayTypeUp. Right starts at
							// 10 and left at 11, in the same steps of 4.
							panel.Way.WayBit |= (PanelWay.WayType)(1 << 9 + i * 4);
						}
						break;
					case 200:
					case 201:
					case 202:
					case 203:
					case 204:
						panel.Way.WayBit = PanelWay.WayType.WayTypeRight;
						for (int i = 0; i < quantity; i++) {
							panel.Way.WayBit |= (PanelWay.WayType)(1 << 10 + i * 4);
						}
						break;
					case 300:
					case 301:
					case 302:
					case 303:
					case 304:
						panel.Way.WayBit = PanelWay.WayType.WayTypeLeft;
						for (int i = 0; i < quantity; i++) {
							panel.Way.WayBit |= (PanelWay.WayType)(1 << 11 + i * 4);
						}
						break;
					default:
						panel.Way.WayBit = PanelWay.WayType.WayTypeNone;
						break;
					}
					// IDs outside 100–104, 200–204 and 300–304 give WayTypeNone, and nothing is
					// placed.
					if (panel.Way.WayBit != PanelWay.WayType.WayTypeNone) {
						Singleton<LevelPanelManager>.Instance.SetCurrentLevelCellPanel(panel, currentCell, false, true);
					}
				}
				// Runs for every enemy of this type, even when no cell was found.
				Party.FluctuationSoul(-enemy.Soul);
				UICounterFactory.SoulSubCreate(-enemy.Soul, false);
				Singleton<LevelPanelManager>.Instance.BattleEvasionFlag = false;
				Singleton<BattleManager>.Instance.SkillPanel.Open( SkillPanel.UI_TEXT.MOVING_PANEL );
			}
		}
		// Returns to the field in every case, including when no enemy exists.
		ChangeStatusField();
	}

	/// <summary>
	/// 地雷イベント.
	/// </summary>
	public void MineStartHandler() {
		switch( m_Step ){
		case 0:
			Enemy enemy = Singleton<EnemyManager>.Instance.GetCurrentEnemy();
			// Integer damage as a percentage of current life: Life 250 and UpAttack 20 give
			// 250*20/100 = 50.
			int damageVal = (Party.Life*enemy.m_EnemyData.UpAttack)/100;

			Party.FluctuationLifeByFieldEvent( damageVal, false,
				EffectData.EffectID.PANEL_TRAP_DVG,
				SoundManager.SEID.SEIDAttackSlash );
			
			if( enemy != null ){
				enemy.Killed();
			}
			//ゲーム終了(保存が多いので少なくできると良い)を挿む.
			SaveDataManager.SaveFuncGameRestore(false);
			// The next frame takes the default branch and returns to the field.
			++m_Step;
			break;
		default:
			//現在の位置からフィールドマネージャーの処理を始める.
			ChangeStatusField();
			break;
		}
	}

	/// <summary>
	/// 金貨イベント.
	/// </summary>
	public void GoldStartHandler() {
		switch( m_Step ){
		case 0:
			Enemy enemy = Singleton<EnemyManager>.Instance.GetCurrentEnemy();
			
			// Adds the enemy's gold to the player's money.
			PlayerData.AddMoney( enemy.Gold );

			Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDGetTreasure);
			
			if( enemy != null ){
				enemy.Killed();
			}
			//ゲーム終了(保存が多いので少なくできると良い)を挿む.
			SaveDataManager.SaveFuncGameRestore(false);
			++m_Step;
			break;
		default:
			//現在の位置からフィールドマネージャーの処理を始める.
			ChangeStatusField();
			break;
		}
	}
	//＞

	/// <summary>
	/// 経験値イベント.
	/// </summary>
	private void StartHandler_ExpEvent() {
		switch( m_Step ){
		case 0:
			//経験値配布.
			{
				int exp = 0;
				Enemy enemy = Singleton<EnemyManager>.Instance.GetCurrentEnemy();
				// Finds the last-received enemy info at the enemy's cell coordinates; with no
				// match exp stays 0.
				for( int i = 0; i < ClientData.m_LastGetEnemyInfo.Length; i++ ){
					CommunicationRTD.EnemyInfo data = ClientData.m_LastGetEnemyInfo[i];
					if( enemy.CellIndexX == data.x &&
						enemy.CellIndexY == data.y ){
						exp = data.unit_exp;
						break;
					}
				}

				// Projects the m_ExpEveSize world point to the screen with the main camera, then
				// back into UI world space with the UI camera; z is fixed at 5 so the counter
				// shows at that spot on the UI layer.
				Vector3 pos = m_CameraMain.WorldToScreenPoint( m_ExpEveSize );
				Vector3 pos2 = m_CameraUI.ScreenToWorldPoint( pos );
				pos2.z = 5.0f;
				//クレジット.
				var counter = UICounterFactory.ExpCreate( exp, pos2, true, UIExpCounter.E_TYPE.MAP, true );
				counter.SetColor( GlobalDefines.GetExpColor );
				
				PlayerData.AddUnitExp(exp);
				Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDGetTreasure );
				
				// Passes false, so removing the enemy saves nothing here.
				EliminateCurEnemy(false);
				++m_Step;
			}
			break;
		default:
			// Resets the step so a later experience event starts again at step 0.
			m_Step = 0;
			//現在の位置からフィールドマネージャーの処理を始める.
			ChangeStatusField();
			break;
		}
	}

	/// <summary>
	/// ダメージイベント.
	/// </summary>
	private void StartHandler_DamageEvent() {
		switch( m_Step ){
		case 0:
			{
				Debug.LogWarning(">StartHandler_DamageEvent().");
				// Unity's integer Random.Range excludes the upper bound: MaxLife 100 gives a value
				// from 10 to 98.
				var val = Random.Range( 10, Party.MaxLife - 1 );
				Party.FluctuationLife(val,true,true);
			}
			++m_Step;
			break;
		default:
			//現在の位置からフィールドマネージャーの処理を始める.
			ChangeStatusField();
			break;
		}
	}

	/// <summary>
	/// フィールドマネージャーを無効にしてフィールドを動かす.
	/// </summary>
	private void ChangeStatusField() {
		// The game state is set to the field before the event is cleared and the manager disabled.
		AppSingleton<GameStatusManager.StatusManager>.Instance.CurrentGameState = GameStatusManager.GameState.GameStateField;
		ClearFieldEvent();
	}

	/// <summary>
	/// 現在の敵を消去する.
	/// </summary>
	/// <param name="restoreUpdate">セーブデータも消去するかどうか.</param>
	private void EliminateCurEnemy(bool restoreUpdate = true){
		
		// Only types 52, 53 and the stairs are killed, hidden and given RefCount 0; any other type
		// is left untouched. restoreUpdate true also saves progress.
		Enemy enemy = Singleton<EnemyManager>.Instance.GetCurrentEnemy();
		if (enemy != null) {
			switch( enemy.Type ){
			//RTD各クエスト固有オブジェクトと、魂の階段.
			case 52:
			case 53:
			case GlobalDefines.onStairsEnemyType:	//魂の階段
				enemy.Killed();
				enemy.SetAlpha(0.0f,0.0f);
				enemy.RefCount = 0;
				
				if (restoreUpdate) {
					//ゲーム終了(保存が多いので少なくできると良い)を挿む.
					SaveDataManager.SaveFuncGameRestore(false);
				}
				break;
			
			//不正や、処理が入らず終了する場合.
			default:
				//消さない.
				break;
			}//switch
		}
	}
}
