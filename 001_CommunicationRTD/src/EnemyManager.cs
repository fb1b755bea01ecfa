/*
 * Creates, tracks and destroys enemy objects, all held in enemyList and parented under this
 * manager. Each enemy is built from an asset bundle, a Resources prefab or an empty GameObject,
 * then given Enemy, Billboard and animation components. Enemies are looked up by cell coordinates,
 * and each carries a RefCount: it is raised when an occupied cell is added again or the enemy
 * becomes current, and lowered by RemoveEnemy, ClearCurrentEnemy or a newer current enemy.
 * LateUpdate destroys any enemy whose CanRelease returns true. ResourceLoad preloads prefabs,
 * textures and materials into the original lists so GetEnemyMaterial can find materials by name.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 敵キャラ管理クラス.
/// </summary>
public class EnemyManager : Singleton<EnemyManager>
{
	/// <summary>
	/// Every enemy this manager owns; GetEnemy scans it in order, so if two enemies share a cell
	/// the earlier one is returned.
	/// </summary>
	public List<Enemy> enemyList = new List<Enemy>(128);

	/// <summary>
	/// Prefabs kept here by ResourceLoad and by the AddEnemy fallback path.
	/// </summary>
	[SerializeField]
	private List<GameObject> m_OriginalObjList = new List<GameObject>(64);
	[SerializeField]
	private List<Texture> m_OriginalTexList = new List<Texture>(64);
	/// <summary>
	/// Materials collected by ResourceLoad and searched by name in GetEnemyMaterial.
	/// </summary>
	[SerializeField]
	private List<Material> m_OriginalMatList = new List<Material>(64);
	/// <summary>
	/// While set, the current enemy holds one RefCount that SetCurrentEnemy or ClearCurrentEnemy
	/// gives back.
	/// </summary>
	private Enemy currentEnemy;

	public Enemy CurrentEnemy { get { return GetCurrentEnemy(); } }

    /// <summary>
    /// Template for DvG symbols; when null, AddDVGSymbol loads the panel from Resources instead.
    /// </summary>
    private GameObject m_SymbolObjPref;

	protected override void Awake() {
		base.Awake();

		currentEnemy = null;
	}


    /// <summary>
    /// Runs after all Update calls. Each releasable enemy is unloaded, its GameObject destroyed and
    /// its entry removed, so release is deferred here rather than done by RemoveEnemy.
    /// </summary>
    private void LateUpdate() {

        for( int i = 0; i < enemyList.Count; i++ ) {
			if( enemyList[i].CanRelease() ) {
				enemyList[i].UnLoad();
				Destroy(enemyList[i].gameObject);
				enemyList.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Matches by reference and does nothing if the enemy is not listed. When it matches,
	/// currentEnemy is cleared even if the removed enemy was not current, and no RefCount is
	/// decremented.
	/// </summary>
	private void DeleteEnemyUnit(Enemy enemy) {
		
		for( int i=0;i<enemyList.Count;i++ ) {
			if( enemy == enemyList[i] ) {
				currentEnemy = null;
				enemyList[i].UnLoad();
				Destroy(enemyList[i].gameObject);
				enemyList.RemoveAt(i);
				break;
			}
		}
	}

	/// <summary>
	/// 現在の敵を取得する.
	/// </summary>
	public Enemy GetCurrentEnemy() {
		return currentEnemy;
	}

	/// <summary>
	/// 現在の敵をセットする.
	/// </summary>
	public void SetCurrentEnemy(Enemy enemy) {
		// Gives back the previous enemy's reference before taking one on the new enemy, so setting
		// the same enemy twice nets zero. The enemy must be non-null, because it is dereferenced
		// right after.
		if( currentEnemy != null ) {
			currentEnemy.RefCount--;
		}
		currentEnemy = enemy;
		currentEnemy.RefCount++;
    }

    /// <summary>
    /// 現在戦闘中の敵に死亡通知する.
    /// </summary>
    public void KillCurrentEnemy() {
        if (currentEnemy != null ) {
            currentEnemy.Killed();
        }
    }

	/// <summary>
	/// 現在の敵をセットする.
	/// </summary>
	public bool SetCurrentEnemy(int cellx, int celly) {
		// Uses Unity's object bool conversion, so a destroyed Enemy counts as absent and the
		// method returns false.
		Enemy enemy = GetEnemy(cellx, celly);
		if( enemy ) {
			SetCurrentEnemy(enemy);
		}
		return enemy != null;
    }

    /// <summary>
    /// 現在の敵を未設定にする.
    /// </summary> 
    public void ClearCurrentEnemy(Enemy enemy) {
		// Only the current enemy can be cleared; passing any other enemy leaves the state
		// unchanged.
		if( currentEnemy == enemy ) {
			currentEnemy.RefCount--;
			currentEnemy = null;
        }
    }

	/// <summary>
	/// 敵ユニット差し替え
	/// </summary>
	/// <param name="pre_enemy">差し替え前の敵</param>
	/// <param name="pos">登場位置</param>
	public Enemy ChangeUnitEnemy( Enemy pre_enemy, Vector3 pos ) {
		// Captured before pre_enemy is destroyed by DeleteEnemyUnit further down.
		bool isBoss = pre_enemy.IsBoss;
		int flag_number = pre_enemy.m_EnemyData.Flag_No;

        GameObject go = null;
        Object prefab = null;

		// DLC
		if( flag_number == 0 ) {
			AssetBundle _assetBundle = Singleton<GameManager>.Instance.GetEnemyAssetBundle( pre_enemy.m_EnemyData.PrefabName );
			if( _assetBundle != null ) {
				prefab = _assetBundle.Load("ast_" + pre_enemy.m_EnemyData.PrefabName, typeof(GameObject));
				go = Instantiate(prefab, pos, transform.rotation) as GameObject;
			} else {
				// 通常読み込み
				go = Instantiate(ClientData.GetEnemyData(pre_enemy.m_EnemyData.ID).LoadPrefab(), pos, transform.rotation) as GameObject;
			}
			_assetBundle=null;

		} else {
			int dlc_id = 0;
			// Groups flags by tens into a DLC id: Flag_No 25 gives (24)/10+1 = 3 and 11 gives 2,
			// while anything up to 10 is forced to 1.
			dlc_id = (flag_number - 1) / 10 + 1;
			if( flag_number <= 10 ) dlc_id = 1;

			AssetBundle _assetBundle =  Singleton<AssetBundleLoader>.Instance.GetAssetBundle( (AssetBundleLoader.E_DLC_ID)dlc_id );
			prefab = _assetBundle.Load(pre_enemy.m_EnemyData.PrefabName, typeof(GameObject));
			go = Instantiate(prefab, pos, transform.rotation) as GameObject;
		}

		// Mirrors the model by negating x and flattens depth to 0.01; the bundle paths in AddEnemy
		// and AddBoss do the same.
		Vector3 scale = go.transform.localScale;
		scale.x *= -1;
		scale.z = 0.01f;
		go.transform.localScale = scale;

		// Parented first so the 0.6 height is set relative to this manager rather than in world
		// space.
		go.transform.parent = transform;
		Vector3 lp = go.transform.localPosition;
		lp.y = 0.6f;
		go.transform.localPosition = lp;

		Enemy behaviour = null;
		SetupEnemyComponent(go, ref behaviour);

		// The replacement keeps the old enemy's cell, ID, arrangement and action count, so it
		// continues from the same battle state.
		behaviour.SetCell( pre_enemy.CellIndexX, pre_enemy.CellIndexY );
		// オブジェクトを正しいタイプになおす
		behaviour.Init(pre_enemy.EnemyID, isBoss, pre_enemy.GetEnemyArrange());

		behaviour.SetActionCnt( pre_enemy.currentActionCnt );

		Billboard bill = behaviour.gameObject.GetComponent<Billboard>();
		if( bill != null ) bill.viewPoint = true;

		behaviour.LevelUpStatus();

		// enemyListに追加
		enemyList.Add(behaviour);



		// The key depends on isBoss, with "_6" appended when the selected quest's PT_NUM is 6; a
		// boss in such a quest uses "el_boss_tob_6".
		string anim_key;
		if( isBoss ) {
			anim_key = "el_boss_tob";
		} else {
			anim_key = "el_zako_tob";
		}

		// セントラルシルド強化
		if( ClientData.m_SelectedQuest.PT_NUM == 6 ) {
			anim_key += "_6";
		}

		AnimationClip clip = AssetLoader.Load(GlobalDefines.DIR_ANIM_PATH + anim_key) as AnimationClip;
		// The clip is registered as "toBattle" and as the default clip, and AlwaysAnimate keeps it
		// playing even when the object is off screen.
		go.animation.AddClip(clip, "toBattle");
		go.animation.clip = clip;
		go.animation.cullingType = AnimationCullingType.AlwaysAnimate;
		go = null;
		prefab = null;

		// The old enemy is deleted only after the new one is listed. DeleteEnemyUnit nulls
		// currentEnemy without a decrement, so the SetCurrentEnemy call below adds one reference
		// to the new enemy and subtracts nothing from the destroyed one.
		DeleteEnemyUnit(pre_enemy);

		// 現在の敵をアサインしなおす
		SetCurrentEnemy( behaviour );


		// 敵がボスならばアニメーションを変更する
		if( isBoss ) {
				// A boss plays the motion mapped from its type, then queues WAIT.
				int anim_id = MotionAssign.GetAnimID_from_EnemyType(behaviour.Type);
				behaviour.CharacterAnimation(( MotionAssign.MotionLabel )anim_id);
				behaviour.AnimationQue(MotionAssign.MotionLabel.WAIT);
		}
		return behaviour;
	}

	/// <summary>
	/// ボスの場合
	/// </summary>
	public void DeleteBoss(Enemy deleteEnemy) {
		DeleteEnemyUnit(deleteEnemy);
	}


	/// <summary>
	/// Creates an enemy without assigning a cell; the cell-based overload calls SetCell afterwards.
	/// A unit enemy whose symbol colour is 0 comes from a DLC bundle and is mirrored. A nonzero
	/// colour swaps prefabName for a book prefab that the GameManager bundle path below loads.
	/// </summary>
	public Enemy AddEnemy(int enemyID, MasterDataRTD.EnemyArrange enemyArrange, Vector3 pos, bool open=false) {

		EnemyData enemyData = ClientData.GetEnemyData(enemyID);
		string prefabName = enemyData.PrefabName;

		GameObject go = null;
		Object prefab = null;
		AssetBundle _assetBundle = null;
		// DLC
		if( enemyData.IsUnitEnemy() ) {

            // ユニット図鑑関係
            int enemy_symbol_color = ConvertServerToClient.UnitEnemySymbolToBookColor(enemyData.Enemy_Symbol);
            if (enemy_symbol_color == 0) {
			    int dlc_id = 0;
				if (enemyData.Flag_No <= 10) {
					dlc_id = 1;
				}else {
					dlc_id = (enemyData.Flag_No - 1) / 10 + 1;
				}
			    _assetBundle =  Singleton<AssetBundleLoader>.Instance.GetAssetBundle( (AssetBundleLoader.E_DLC_ID)dlc_id );
			    prefab = _assetBundle.Load(enemyData.PrefabName, typeof(GameObject));
			    go = Instantiate(prefab, pos, transform.rotation) as GameObject;
			    Vector3 scale = go.transform.localScale;
			    scale.x *= -1;
			    scale.z = 0.01f;
			    go.transform.localScale = scale;
            } else {
                // A colour of 3, for example, gives "ms00_book_el_03".
                prefabName = "ms00_book_el_0" + enemy_symbol_color.ToString();
            }
		}

		// Every path except the DLC one reaches here with go still null.
		if (go == null)
		{
            // Types 52 and 53 skip the enemy bundles. Type 53 becomes an empty GameObject tagged
            // MAP_OBJ, which makes SetupEnemyComponent skip the Billboard and renderer. Type 52 is
            // instantiated from the MapEvent resources.
            if( enemyData.Type == 52 || enemyData.Type == 53 ) {
                if( enemyData.Type == 53 ) {
                    if( open ) {

                        // 解除済みはリソースを非同期で読み込まなくするように変更
                        go = new GameObject( enemyData.PrefabName );

                        GameObject objChild = null;
                        
						// DvG用の経験値玉は先に生成されていたものを使用できないのでここで生成する
                        if( enemyData.PrefabName == "Exp_ball_01" ) {
                            // When open is true, an exp ball taken from MapGimmickManager is
                            // placed at the new object and parented to it.
                            objChild = Singleton<MapGimmickManager>.Instance.PopExpBall_L().gameObject;
                        } else if( enemyData.PrefabName == "Exp_ball_03" ) {
                            objChild = Singleton<MapGimmickManager>.Instance.PopExpBall_S().gameObject;
                        }
                        if( objChild != null ) {
                            objChild.transform.position = go.transform.position;
                            objChild.transform.parent   = go.transform;
                        }
                    } else {
                        go = new GameObject( enemyData.PrefabName );
                    }

                    go.tag = "MAP_OBJ";
                    go.transform.position = pos;
                    go.transform.rotation = transform.rotation;
                } else {
                    GameObject prefabMapEvent = AssetLoader.Load<GameObject>("MapEvent/" + enemyData.PrefabName);
                    go = Instantiate(prefabMapEvent, pos, prefabMapEvent.transform.rotation) as GameObject;
                }

            } else {
			    _assetBundle = Singleton<GameManager>.Instance.GetEnemyAssetBundle( prefabName );
			    if( _assetBundle != null ) {
				    prefab = _assetBundle.Load("ast_" + prefabName, typeof(GameObject));
				    // The loaded prefab is renamed to the plain prefabName, without the "ast_"
				    // prefix, before it is instantiated.
				    prefab.name = prefabName;
				    go = Instantiate(prefab, pos, (prefab as GameObject).transform.rotation) as GameObject;
			    } else {
                    GameObject p = enemyData.LoadPrefab();
				    go = Instantiate(p, pos, p.transform.rotation) as GameObject;
				    m_OriginalObjList.Add(p);
			    }
			    _assetBundle=null;
            }

            // These paths keep the world position passed in; only the DLC path is lifted to a
            // local height of 0.6.
            go.transform.parent = transform;
		} else {
            go.transform.parent = transform;
            Vector3 lp = go.transform.localPosition;
            lp.y = 0.6f;
            go.transform.localPosition = lp;
        }

		Enemy behaviour = null;
		SetupEnemyComponent(go, ref behaviour);
		behaviour.Init(enemyID, false, enemyArrange);
		enemyList.Add(behaviour);

		// In DvG quests each enemy gets a symbol panel that replaces its own health bar.
		if( Singleton<GameManager>.Instance.questSytemType == GlobalDefines.E_QUEST_SYSTEM_TYPE.DvG ) {
			AddDVGSymbol(behaviour);
		}


		// Type 53 starts hidden unless open is true; any other type added with open set starts
		// with mb_LifeHalf set to true.
		bool hidden = HiddenEnemy(enemyData);
		if( hidden ) {
			if( !open ) {
				behaviour.SetHidden();
			}
		}
		else if( open ) {
			behaviour.mb_LifeHalf = true;
		}

		go = null;
		prefab = null;
        return behaviour;
	}

	/// <summary>
	/// DvGイベント用シンボル作成
	/// </summary>
	private void AddDVGSymbol( Enemy enemy ){

		// Picks the template in this order: the enemy's existing symbol, then m_SymbolObjPref,
		// then the Resources panel. If no template is found, nothing is created.
		GameObject resource_obj = null;
		if( enemy.m_SymbolObj == null ) {
			
			// 共通で使うリソースを使うのでアサインのし直し
			if( m_SymbolObjPref == null ) {
				// 万一呼び出されていない場合の挙動
				Object obj = Resources.Load(
					"Level/DvG/DvG_event_panel", typeof(GameObject)
				) as GameObject ;
				resource_obj = obj as GameObject;
			} else {
				resource_obj = m_SymbolObjPref;
			}

		} else {
			resource_obj = enemy.m_SymbolObj.gameObject;
		}

		if( resource_obj != null) {
			GameObject symbol_go = Instantiate( resource_obj ) as GameObject;
			EnemySymbolObject symbol = symbol_go.GetComponent<EnemySymbolObject>();
			
			// Parented to the manager and placed at the enemy's local position, with identity
			// rotation and unit scale.
			symbol.transform.parent = transform; // AllEnemysだけだとカメラの移動でおかしくなるのでAllEnemyManagerに付属させる
			symbol.transform.localPosition = enemy.transform.localPosition;
			symbol.transform.rotation = Quaternion.identity;
			symbol.transform.localScale = Vector3.one;

			// パラメータのセットアップ
			symbol.SetupByEnemy( enemy );
			
			// 本来の体力バーを削除
			enemy.ChangeSymbolObject();

			// 外部オブジェクトのリフレンスを格納
			enemy.m_SymbolObj = symbol;
		}
	}


	/// <summary>
	///  セル基準で敵の座標を再配置
	/// </summary>
	public void UpdateCellPos(int cellx, int celly, Vector3 pos) {
		
		// Keeps the enemy's current height and moves only its x and z to pos. If no enemy is found
		// at the cell, nothing happens.
		Enemy enemy = GetEnemy(cellx, celly);
		if ( enemy != null) {
			enemy.SetCell(cellx, celly);
			pos.y = enemy.transform.position.y;
			enemy.transform.position = pos;
		}
	}

	/// <summary>
	///  敵を追加
	/// </summary>
	public Enemy AddEnemy(int enemyID, MasterDataRTD.EnemyArrange enemyArrange, int cellx, int celly, Vector3 pos, bool open = false) {
		
		// An occupied cell reuses its enemy: RefCount goes up, the position moves with y kept, and
		// any symbol follows, while enemyID, enemyArrange and open are ignored. A free cell gets a
		// new enemy.
		Enemy enemy = GetEnemy(cellx, celly);

		if (enemy)
		{
			enemy.RefCount++;
			GameObject go = enemy.gameObject;
			pos.y = go.transform.position.y;
			go.transform.position = pos;

			if (enemy.m_SymbolObj != null)
				enemy.m_SymbolObj.SetPositionByEnemy(enemy);

		} else {

			// 新規に生成
			enemy = AddEnemy(enemyID, enemyArrange, pos, open);
			if ( enemy != null) {
				enemy.SetCell(cellx, celly);
			}
		}

		return enemy;
	}

	/// <summary>
	/// 遠洋雪原でのボスの登場に使います
	/// </summary>
	public Enemy AddBoss(int enemyID, MasterDataRTD.EnemyArrange enemyArrange, int cellx, int celly, Vector3 pos) {
		// Like the cell-based AddEnemy, but a reused enemy takes pos including y and no symbol is
		// moved. A new enemy is always initialised as a boss.
		Enemy enemy = GetEnemy(cellx, celly);

		if (enemy)
		{
			enemy.RefCount++;
			GameObject go = enemy.gameObject;
			go.transform.position = pos;
		}
		else
		{
            // prefab読み込み
            EnemyData enemyData = ClientData.GetEnemyData(enemyID);
            string prefabName = enemyData.PrefabName;
			AssetBundle _assetBundle = null;
			GameObject go = null;
			Object prefab = null;

			// DLC
		    if( enemyData.IsUnitEnemy() ) {

                // ユニット図鑑関係
                int enemy_symbol_color = ConvertServerToClient.UnitEnemySymbolToBookColor(enemyData.Enemy_Symbol);
                if (enemy_symbol_color == 0) {
			        int dlc_id = 0;
				    if (enemyData.Flag_No <= 10) {
					    dlc_id = 1;
				    }else {
					    dlc_id = (enemyData.Flag_No - 1) / 10 + 1;
                    }
                    _assetBundle =  Singleton<AssetBundleLoader>.Instance.GetAssetBundle( (AssetBundleLoader.E_DLC_ID)dlc_id );
                } else {
                    prefabName = "ms00_book_el_0" + enemy_symbol_color.ToString();
                }
		    }

            int special_boss_index = -1;


            if( special_boss_index >= 0 ) {
                go = Instantiate( m_OriginalObjList[ special_boss_index ], pos, transform.rotation ) as GameObject;
            } else {
                // The DLC bundle is set only for unit enemies whose colour is 0; all others go
                // through the GameManager bundle and then the prefab fallback.
                if( _assetBundle != null ) {

                    Debug.LogWarning(">AssetBundel : " + _assetBundle.name );
                    Debug.LogWarning(">PrefabName : " + enemyData.PrefabName );

                    prefab = _assetBundle.Load(enemyData.PrefabName, typeof(GameObject));
                    go = Instantiate(prefab, pos, transform.rotation) as GameObject;
                    Vector3 scale = go.transform.localScale;
                    scale.x *= -1;
                    scale.z = 0.01f;
                    go.transform.localScale = scale;
			    } else {
                    _assetBundle = Singleton<GameManager>.Instance.GetEnemyAssetBundle( prefabName );
                    if( _assetBundle != null ) {
					    prefab = _assetBundle.Load("ast_" + prefabName, typeof(GameObject));
					    go = Instantiate(prefab, pos, transform.rotation) as GameObject;
				    } else {
					    // 通常読み込み
                        go = Instantiate(ClientData.GetEnemyData(enemyID).LoadPrefab(), pos, transform.rotation) as GameObject;
				    }
			    }
			    _assetBundle=null;
            }

			// SetupEnemyComponent already fills enemy through ref, and the GetComponent call below
			// fetches that same component again.
			SetupEnemyComponent(go, ref enemy);
			go.transform.parent = transform;
			enemy = go.GetComponent<Enemy>();
			enemy.Init(enemyID, true, enemyArrange);
			enemy.SetCell(cellx, celly);
			enemyList.Add(enemy);
			go = null;
			prefab = null;
		}

		return enemy;
	}

	/// <summary>
	/// Adds Enemy if it is missing. Objects not tagged MAP_OBJ also get a Billboard and, if they
	/// have no renderer, a MeshRenderer with shadows off. AnimationController goes only on the
	/// first object named "move", and the search includes rootObj itself.
	/// </summary>
	private void SetupEnemyComponent( GameObject rootObj, ref Enemy enemy)
	{

		enemy = rootObj.GetComponent<Enemy>();
		if (enemy == null)
		{
			enemy = rootObj.AddComponent(typeof(Enemy)) as Enemy;
		}
		if( ! rootObj.tag.Equals( "MAP_OBJ" )) {
			Billboard bill = rootObj.GetComponent<Billboard>();
			if (bill == null)
			{
				bill = rootObj.AddComponent(typeof(Billboard)) as Billboard;
			}

			// レンダラーがなければ追加
			if( rootObj.renderer == null ) {
				rootObj.AddComponent<MeshRenderer>();
				rootObj.renderer.castShadows    = false;
				rootObj.renderer.receiveShadows = false;
			}
		}

		Transform [] transformList = rootObj.GetComponentsInChildren<Transform>();
		foreach(Transform trans in transformList)
		{
			if (trans.name.Equals("move"))
			{
				trans.gameObject.AddComponent(typeof(AnimationController));
				break;
			}
		}
	}

	/// <summary>
	/// 削除と言うより参照カウンタを下げる
	/// </summary>
	public void RemoveEnemy(Enemy enemy)
	{
		// Only decrements the count. The object is destroyed later by LateUpdate once CanRelease
		// allows it.
		enemy.RefCount--;
	}

	/// <summary>
	/// セルを指定して敵を取得する
	/// </summary>
	/// <param name="cellx">Cellx.</param>
	/// <param name="celly">Celly.</param>
	public Enemy GetEnemy(int cellx, int celly)
	{
		foreach (Enemy enemy in enemyList)
		{
			if (enemy.CellIndexX == cellx && enemy.CellIndexY == celly)
				return enemy;
		}

		// Returns null when no listed enemy has the given cell.
		return null;
	}

	/// <summary>
	/// すべての敵を表示する
	/// </summary>
	public void ShowAll()
	{
		foreach (Enemy enemy in enemyList)
		{
			enemy.Show(false);
		}
	}
	public void ShowAlive()
	{
		foreach (Enemy enemy in enemyList)
		{
			if( enemy.IsAlive() ) {
				enemy.Show(false);
			}
		}
	}


	/// <summary>
	/// すべての敵を非表示にする
	/// </summary>
	public void HideAll()
	{
		foreach (Enemy enemy in enemyList)
		{
			enemy.Hide();
		}
	}

	public void HideAllButCurrent()
	{
		foreach (Enemy enemy in enemyList)
		{
			if (enemy != currentEnemy)
				enemy.Hide();
		}
	}

	/// <summary>
	/// Each entry with flag false whose cell holds an enemy is killed, made fully transparent, and
	/// marked KillFlg with RefCount forced to 0. A null info array does nothing.
	/// </summary>
	public void SetEnemyInfo()
	{
		if(ClientData.m_LastGetEnemyInfo != null)
		{
			for(int i = 0; i < ClientData.m_LastGetEnemyInfo.Length; i++)
			{
				CommunicationRTD.EnemyInfo markInfo = ClientData.m_LastGetEnemyInfo[i];
				Enemy markEnemy = Singleton<EnemyManager>.Instance.GetEnemy(markInfo.x, markInfo.y);

				if((markEnemy != null) && (markInfo.flag == false))
				{
					markEnemy.Killed();
					markEnemy.SetAlpha(0f, 0f);
					markEnemy.RefCount = 0;
					markEnemy.KillFlg = true;
				}
			}
		}
	}

	/// <summary>
	/// 敵モデルのプリロード用
	/// </summary>
	public void ResourceLoad(int[] uniqueEnemyIdArray) {
		// For each ID the name is chosen first: a unit enemy gets its book prefab, with
		// "ms00_book_el_00" for colour 0, and any other enemy uses PrefabName. A GameManager
		// bundle then supplies the prefab, texture and material; otherwise the prefab and texture
		// are loaded directly.
		GameObject prefabObj  = null;
		Texture2D prefabTex   = null;
		Material  prefabMat   = null;

		bool isChangeTexName = false;
		AssetBundle _assetBundle = null;

        string enemy_symbol_prefab_name = null;

		for( int i = 0; i < uniqueEnemyIdArray.Length; ++i ) {
			prefabObj    = null;
			prefabTex    = null;
			prefabMat    = null;
			isChangeTexName = false;

			EnemyData ed = ClientData.GetEnemyData( uniqueEnemyIdArray[i] );

            // ユニット図鑑関係
            if( ed.IsUnitEnemy() ) {
                int enemy_symbol_color = ConvertServerToClient.UnitEnemySymbolToBookColor(ed.Enemy_Symbol);

                if (enemy_symbol_color != 0) {
                    enemy_symbol_prefab_name = "ms00_book_el_0" + enemy_symbol_color.ToString();
                } else {
                    enemy_symbol_prefab_name = "ms00_book_el_00";
                }
            } else {
                enemy_symbol_prefab_name = ed.PrefabName;
            }

            _assetBundle = Singleton<GameManager>.Instance.GetEnemyAssetBundle( enemy_symbol_prefab_name );
			if( _assetBundle != null ) {
				prefabObj = _assetBundle.Load("ast_" + enemy_symbol_prefab_name, typeof(GameObject)) as GameObject;
				prefabObj.name = enemy_symbol_prefab_name;
				m_OriginalObjList.Add(prefabObj);

				// テクスチャー
				if( ed.Tex != null && "0" != ed.Tex ) {
					prefabTex = _assetBundle.Load(ed.Tex, typeof(Texture2D)) as Texture2D;
					isChangeTexName = true;
				} else {
					prefabTex = _assetBundle.Load(enemy_symbol_prefab_name, typeof(Texture2D)) as Texture2D;
				}
				if( prefabTex != null ) {
					m_OriginalTexList.Add(prefabTex);
				}

				// マテリアル
				prefabMat = _assetBundle.Load(enemy_symbol_prefab_name, typeof(Material)) as Material;
				if( prefabMat != null ) {
					if( isChangeTexName ) {
						prefabMat.name = ed.Tex;
						prefabMat.mainTexture = prefabTex;
					}
					m_OriginalMatList.Add(prefabMat);
				}
				prefabObj=null;
				prefabTex=null;
				prefabMat=null;
			} else {
				GameObject p     = ed.LoadPrefab();
				m_OriginalObjList.Add(p);

				// テクスチャー
				prefabTex = AssetLoader.Load(EnemyData.EnemyTexturePath + ed.Tex) as Texture2D;
				m_OriginalTexList.Add(prefabTex);
			}

			_assetBundle=null;
		}
	}

	/// <summary>
	/// Linear search that returns the first material with an exactly matching name, or null.
	/// </summary>
	public Material GetEnemyMaterial(string name)
	{
		Material retObj = null;

		for( int i = 0; i < m_OriginalMatList.Count; ++i ) {
			if( m_OriginalMatList[i].name == name ) {
				retObj = m_OriginalMatList[i];
				break;
			}
		}
		return retObj;
	}

	/// <summary>
	/// Pauses animation on every listed enemy; EnemyAnimRelease below resumes it.
	/// </summary>
	public void EnemyPauseAll() {
		for( int i = 0; i < enemyList.Count; ++i ) {
			enemyList[i].AnimPause();
		}
	}

	public void EnemyAnimRelease() {
		for( int i = 0; i < enemyList.Count; ++i ) {
			enemyList[i].AnimRelease();
		}
	}

	/// <summary>
	/// Only Type 53 counts as hidden.
	/// </summary>
	private bool HiddenEnemy( EnemyData ed ) {
		bool ret = false;

		int Type = ed.Type;
		if( Type == 53 ) {
			ret = true;
		}

		return ret;
	}
}
