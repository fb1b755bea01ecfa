/*
 * Owns the particle effects for panels, attacks and damage. It keeps fixed pools of scene effects
 * reused in rotation, effects instantiated once from prefabs under the ParticleEffects resource
 * folder, and self-destroying effects created on demand. Each panel, selection or attack-step call
 * moves the next pooled system to a position, plays it, and advances an index that wraps before
 * its next use. Setup methods load damage, unit attack and enemy attack effects so that later
 * getters can hand them out; GetDamageEffect, for example, chooses by damage against the party's
 * maximum life.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// パーティクルの管理を行うクラス
/// </summary>
public class ParticleManager : Singleton<ParticleManager>
{
    #region Field
	//--------------------------------
	// 敵を攻撃した時に出るエフェクト
	//--------------------------------
	/// <summary>敵を攻撃したときに出るエフェクト</summary>
	private ParticleSystem[] m_DamageEffects = null;
	
	
    //-------------------------------
    // スキル発動時に出すエフェクト
    //-------------------------------
    /// <summary>スキルを発動したときに出すエフェクト</summary>
    public ParticleSystem m_EffectSkill;

	/// <summary>味方を回復したときに出すエフェクト</summary>
	[SerializeField]
	ParticleSystem m_EffectHealParty;
	/// <summary>敵を回復(ダメージ)時に出すエフェクト</summary>
	[SerializeField]
	ParticleSystem m_EffectHealEnemy;

	//-------------------------------
	// パネルの操作に関するエフェクト
	//-------------------------------
	/// <summary>パネルを離すときに出すエフェクト</summary>
	public ParticleSystem[] m_EffectPut = null;
	/// <summary>パネルを離すときに出すエフェクト用のインデックス(初期値0)</summary>
    private int PutCount = 0;
	
	/// <summary>パネルで繋いだ時に出るエフェクト</summary>
	public ParticleSystem[] m_EffectDiv1 = null;
	/// <summary>パネルで繋いだ時に出すエフェクト用のインデックス(初期値0)</summary>
    private int Div1Count = 0;
	
	/// <summary>パネルで繋いだ時に出るエフェクト。状態異常の回復(体力回復は含まない)</summary>
	public ParticleSystem[] m_EffectDiv2 = null;
	/// <summary>パネルで繋いだ時に出すエフェクト用のインデックス(初期値0)。状態異常の回復(体力回復は含まない)用</summary>
    private int Div2Count = 0;

	/// <summary>パネルで繋いだ時に出るエフェクト。コンボ用</summary>
	public ParticleSystem[] m_EffectDiv3 = null;
	/// <summary>パネルで繋いだ時に出すエフェクト用のインデックス(初期値0)。コンボ用</summary>
    private int Div3Count = 0;
	
	/// <summary>パネルを同色でなぞったときに出るエフェクト</summary>
	public ParticleSystem m_EffectTrack = null;

	//-------------------------------------
	// 敵にダメージを与えた時に出るエフェクト
	//-------------------------------------
	public ParticleSystem[] m_EffectAttributeStep = null;
	/// <summary>
	/// Index into m_EffectAttributeStep; it wraps to 0 above 2, so three entries are used in turn.
	/// </summary>
	private int AttributeStepCount = 0;

	//----------------------------
	// キャラが攻撃するときに出すエフェクト
	//----------------------------
	public ParticleSystem[] m_EffectUnitAttack = null;
	/// <summary>
	/// InitUnitAttackEffect replaces both arrays and indexes them by party position.
	/// </summary>
	public ParticleSystem[] m_EffectUnitAttack_Sub = null;

	//----------------------------
	// ユニット生成時に出すエフェクト
	//----------------------------
	/// <summary>ユニット生成時のエフェクト</summary>
	public ParticleSystem m_EffectGenerateUnit;

    /// <summary>
    /// 記録した敵の攻撃情報
    /// </summary>
    public List<EnemyAtkEffect> m_EnemyAtkEffectList = new List<EnemyAtkEffect>(32);

	/// <summary>
	/// Prefix joined to every effect file name before loading.
	/// </summary>
	private readonly string EFFECT_DIR_PATH = "Prefab/ParticleEffects/";

	//エフェクト予備読込
	public List<ParticleSystem> m_EffectEnemyAtk_Main = new List<ParticleSystem>(32);
	/// <summary>
	/// Caches of loaded enemy attack effects, matched by object name in LoadEnemyAtkEffect so that
	/// each prefab is instantiated only once.
	/// </summary>
	public List<ParticleSystem> m_EffectEnemyAtk_Sub = new List<ParticleSystem>(32);

    /// <summary>
    /// Order matters: through SetUpDamageEffect, GetDamageEffect's indices 0, 1 and 2 map to these
    /// three ids in turn.
    /// </summary>
    private EffectData.EffectID[] m_DamageEffectIndex = new EffectData.EffectID[] {
		EffectData.EffectID.DAMAGE1, EffectData.EffectID.DAMAGE2, EffectData.EffectID.DAMAGE3
	};
	#endregion

	#region Parameter
	public ParticleSystem healEffectParty { get{ return m_EffectHealParty; } }
	public ParticleSystem healEffectEnemy { get{ return m_EffectHealEnemy; } }
	#endregion
	
	#region Mono
	/// <summary>
	/// Destroys the damage effect objects, which SetUpDamageEffect creates without parenting them
	/// to this object.
	/// </summary>
	protected override void OnDestroy()
	{
		if (m_DamageEffects != null)
        {
            foreach (ParticleSystem single in m_DamageEffects)
            {
                if (single != null)
                {
                    Destroy(single.gameObject);
                }
            }
            
            m_DamageEffects = null;
		}

		base.OnDestroy();
    }
    #endregion

	/// <summary>
	/// Instantiates the prefab for an id at the position, parents it under this object and returns
	/// its Effect component, so the prefab needs an Effect for callers to use the result.
	/// </summary>
	private Effect LoadEffect(EffectData.EffectID id, Vector3 position)
    {
		string path = EFFECT_DIR_PATH + EffectData.GetEffectFileName((int)id);
		GameObject g = Instantiate(AssetLoader.Load(path), position, Quaternion.identity) as GameObject;

		g.transform.parent = transform;

		return g.GetComponent<Effect>();	
	}
	/// <summary>
	/// Resolves the id to its file name and keeps the prefab's own position and rotation.
	/// </summary>
	private GameObject LoadPrefab(EffectData.EffectID id, bool putUnder)
    {
		string fileName = EffectData.GetEffectFileName((int)id);
		return LoadPrefab(fileName, putUnder);
	}

    /// <summary>
    /// Instantiates by file name; putUnder parents the copy to this object.
    /// </summary>
    private GameObject LoadPrefab(string fileName, bool putUnder)
    {
		string path = EFFECT_DIR_PATH + fileName;

		GameObject g = Instantiate(AssetLoader.Load(path)) as GameObject;

        if (putUnder)
        {
			g.transform.parent = transform;
		}

		return g;
	}
    private GameObject LoadPrefab(EffectData.EffectID id, Vector3 position, Quaternion rotation, bool putUnder)
    {
		string fileName = EffectData.GetEffectFileName((int)id);

		return LoadPrefab(fileName, position, rotation, putUnder);
    }
    private GameObject LoadPrefab(string fileName, Vector3 position, Quaternion rotation, bool putUnder)
    {
        GameObject obj = null;
        // Returns null without loading when the file name is null or empty.
        if (!string.IsNullOrEmpty(fileName)) {
            string path = EFFECT_DIR_PATH + fileName;

            obj = Instantiate(AssetLoader.Load(path), position, rotation) as GameObject;

            if (putUnder)
            {
                obj.transform.parent = transform;
            }
        }
		return obj;
	}

	/// <summary>
	/// パネルを離す演出
	/// </summary>
	public void PlayEffectPut(Vector3 pos)
	{
        // Plays the connect sound, then the next of the eight put effects.
        Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelConnect);
		
		// エフェクト8個限定なので
		if (PutCount > 7)	PutCount = 0;

		// パーティクル再生
		m_EffectPut[PutCount].gameObject.transform.position = pos;
		// The index is wrapped before use, so it runs from 0 to 7 and m_EffectPut needs at least
		// eight entries.
		m_EffectPut[PutCount].Play();

		//エフェクトをすすめる。
		PutCount++;
	}
	
	/// <summary>
	/// パネルを繋ぐ演出
	/// </summary>
	/// <param name="panel">繋がったパネル</param>
	/// <param name="isPanelSkill">スキル対象のパネルか</param>
	public void PlayEffectDiv1(SelectPanel panel, bool isPanelSkill)
	{
		//エフェクト8個限定なので
		if (Div1Count > 7)	Div1Count = 0;
		// All three counters are wrapped here, including those this call does not use, so each
		// stays within 0 to 7.
		if (Div2Count > 7)	Div2Count = 0;
		if (Div3Count > 7)	Div3Count = 0;

		// Pool choice: skill panels use Div1, special panels use Div3, panels whose character
		// class has party members use Div1, and other panels use Div1 when the battle manager's
		// HealFlg is set, otherwise Div2. Every effect sits 0.1 lower on z than the panel.
		if (isPanelSkill)
		{
			// スキル対象のパネルだったらスキルのエフェクトを出す
			m_EffectDiv1[Div1Count].transform.position = panel.transform.position + Vector3.forward * -0.1f;
			m_EffectDiv1[Div1Count].Play();
			
			// 他のエフェクトと重ならないようにしている
			Div1Count++;
		}
		else
		{
			if (panel.isSpPanel)
			{
				// 特殊パネルだったらコンボのエフェクトを出す
				m_EffectDiv3[Div3Count].transform.position = panel.transform.position + Vector3.forward * -0.1f;
				m_EffectDiv3[Div3Count].Play();
				
				// 他のエフェクトと重ならないようにしている
				Div3Count++;
			}
			else
			{
                // プレイヤーパネル
                if (Party.GetClassMember((PlayerUnitData.Class)panel.PanelData.CharacterClass) > 0)
                {
                    // プレイヤーパネルだったらそのまま通常のブロックエフェクトを出す
                    m_EffectDiv1[Div1Count].transform.position = panel.transform.position + Vector3.forward * -0.1f;
                    m_EffectDiv1[Div1Count].Play();

                    // 他のエフェクトと重ならないようにしている
                    Div1Count++;
                }
                else
                {
					//--------------------------------------------------------------
					//文字のつくりかえ　wordプレイヤー限定のためNGの時のみで行う
					if (Singleton<BattleManager>.Instance.HealFlg)
					{
						// NGの影響を受けていたらそのまま通常のブロックエフェクトを出す
						m_EffectDiv1[Div1Count].transform.position = panel.transform.position + Vector3.forward * -0.1f;
						m_EffectDiv1[Div1Count].Play();

						// 他のエフェクトと重ならないようにしている
						Div1Count++;
						// Returns early so that the Div2 effect below is not also played.
						return;
						
					}
					//---------------------------------------------------------------
                    // エネミーパネル
                    // 治るパネルだったら小さいエフェクトを出す
                    m_EffectDiv2[Div2Count].transform.position = panel.transform.position + Vector3.forward * -0.1f;
                    m_EffectDiv2[Div2Count].Play();

                    // 他のエフェクトと重ならないようにしている
                    Div2Count++;
                }
			}
		}
	}
	
	/// <summary>
	/// パネルを選択する演出
	/// </summary>
	/// <param name="pos">座標</param>
	public void PlayEffectMovePanelSelect(Vector3 pos)
	{
		//エフェクト8個限定なので
		if (Div1Count > 7)	Div1Count = 0;

		//----------------
		//１個目
		//---------------
		// パーティクル再生
		//----通常ブロックエフェクト使用
		m_EffectDiv1[Div1Count].transform.position = pos;
		// Uses the same Div1 pool as PlayEffectDiv1, so both calls share one rotation.
		m_EffectDiv1[Div1Count].Play();
		// 他のエフェクトと重ならないようにしている
		Div1Count++;

		//２個目
		//-------TRACKエフェクト使用　クリック横線エフェクト
		// パーティクル再生
		m_EffectTrack.transform.position = pos + Vector3.forward * -0.1f;
		m_EffectTrack.Play();
		m_EffectTrack.GetComponentInChildren<Animation>().Play();
		// Aims the track effect's up axis from pos toward the fixed point (-0.36, 0.45) at the
		// same z. For pos (0.64, 0.45), the direction is (-1, 0, 0), a 90° turn about z.
		Vector3 tmp = new Vector3(-0.36f, 0.45f, pos.z);
		Quaternion rot = new Quaternion();
		tmp = tmp - pos;
		rot.SetFromToRotation(Vector3.up,tmp.normalized);
		m_EffectTrack.transform.localRotation = rot;

		Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelPlace);

	}
	
	/// <summary>
	/// 敵を攻撃した時の演出
	/// </summary>
	public void PlayEffectAttributeStep(Vector3 pos)
	{

		//エフェクト3個限定なので
		if (AttributeStepCount > 2)	AttributeStepCount = 0;
		
		// パーティクル再生
		m_EffectAttributeStep[AttributeStepCount].transform.position = pos;
		// Reparents the pooled effect under the level origin so it follows that object; the
		// transform.parent setter keeps the world position set above.
		m_EffectAttributeStep[AttributeStepCount].transform.parent = Singleton<LevelPanelManager>.Instance.LevelOrigin.transform;
		m_EffectAttributeStep[AttributeStepCount].Play();

		// ※ダメージエフェクトはパーティクルにて色変更
		ParticleSystem[] par = m_EffectAttributeStep[AttributeStepCount].GetComponentsInChildren<ParticleSystem>();
		// Stays fully transparent black when the cell's attribute matches none of the four cases
		// below.
		Color col = new Color(0,0,0,0);

		// ※エフェクト属性　光、暗、火、水

		switch (Singleton<LevelCellManager>.Instance.CurrentLevelCell.CellData.Attribute)
		{
		case LevelCellData.AttributeType.AttributeTypeLight:
			// 配列での定義 光
			col =GlobalDefines.EffectAttributeColor[(byte)StatusData.MAINATTRIBUTE.ATTRIBUTE_SECOND];
			break;
		case LevelCellData.AttributeType.AttributeTypeDark:
			// 配列での定義 暗
			col = GlobalDefines.EffectAttributeColor[(byte)StatusData.MAINATTRIBUTE.ATTRIBUTE_THIRD];
			break;
		case LevelCellData.AttributeType.AttributeTypeFire:
			// 配列での定義 火
			col =GlobalDefines.EffectAttributeColor[(byte)StatusData.MAINATTRIBUTE.ATTRIBUTE_FORTH];
			break;
		case LevelCellData.AttributeType.AttributeTypeWater:
			// 配列での定義 水
			col =GlobalDefines.EffectAttributeColor[(byte)StatusData.MAINATTRIBUTE.ATTRIBUTE_FIFTH];
			break;
		}
		// エフェクト色変更適用
		foreach(ParticleSystem smallpar in par)
		{
			smallpar.startColor = col;
		}
		// エフェクトをすすめる。
		AttributeStepCount++;
	}

	/// <summary>
	/// unit攻撃エフェクトの初期化
	/// </summary>
	public void InitUnitAttackEffect()
	{

		// Counts the non-helper party entries and serves as the array index for each unit's
		// effects.
		int num = 0;
		int arr = ClientData.m_SelectedQuest.PT_NUM;
		
		// The arrays hold at least four entries even for smaller parties; PT_NUM 2 still gives
		// length 4.
		if (arr < 4) {
			arr = 4;
		}
		
		m_EffectUnitAttack = new ParticleSystem[arr];
		m_EffectUnitAttack_Sub = new ParticleSystem[arr];
		
		// 味方パーティの攻撃エフェクト取得
		Party.ForEachUnit((Character unit) => {
			// 攻撃エフェクト ギミック1
			GameObject newEffect = null;

			// Only units without a main effect get one loaded; a unit that already has one keeps
			// it, and its array slot stays null.
			if (unit.m_AttackEffect_1 == null)
			{
				string path = EffectAssignUtil.GetUnitMainEffect (unit.CharaData.category);
				if (path != null)
                {
					// Loaded at the manager's position, not parented to it.
					newEffect = LoadPrefab (path, transform.position, Quaternion.identity, false);
					m_EffectUnitAttack [num] = newEffect.particleSystem;
					unit.m_AttackEffect_1 = Singleton<ParticleManager>.Instance.m_EffectUnitAttack [num];
				}
			}

			// 属性に応じた色を取得
			unit.AttackColor = GlobalDefines.EffectAttributeColor[(byte)unit.CharaData.GetMainAttribute(false)];
			
			// 攻撃エフェクト ギミック2
			if (unit.m_AttackEffect_2 == null)
			{
				string path = EffectAssignUtil.GetUnitSubEffect (unit.CharaData.category);
				if (path != null)
                {
					newEffect = LoadPrefab (path, transform.position, Quaternion.identity, false);
					m_EffectUnitAttack_Sub [num] = newEffect.particleSystem;
					unit.m_AttackEffect_2 = Singleton<ParticleManager>.Instance.m_EffectUnitAttack_Sub [num];
				}
			}
			
			// Helper entries return before num is incremented, so the next unit is written to the
			// same index.
			if (ClientData.m_UnitParty[num].kind == ClientData.UnitParty.E_KIND.HELPER) {
				return;
			}
			
			num++;

		});
	}
	
    /// <summary>
    /// 再生後に自動的に消えるエフェクトのパーティクル生成管理(再生とか必要ない子の注意)
    /// </summary>
    /// <param name="id">エフェクトのID</param>
    /// <param name="position">生成する座標</param>
    /// <param name="single">既に再生中なら生成しないか</param>
	public Effect CreateAutoDestroyParticle(EffectData.EffectID id, Vector3 position, bool single = false)
	{
		// SEIDMax is passed as the value meaning no sound.
		return CreateAutoDestroyParticle(id, position, 0f, single, SoundManager.SEID.SEIDMax);
	}

	/// <summary>
	/// 再生後に自動的に消えるエフェクトのパーティクル生成管理(再生とか必要ない子の注意)
	/// </summary>
	/// <param name="id">エフェクトのID</param>
	/// <param name="position">生成する座標</param>
	/// <param name="time">再生開始までの待ち時間</param>
	/// <param name="single">既に再生中なら生成しないか</param>
	public Effect CreateAutoDestroyParticle(EffectData.EffectID id, Vector3 position, float time, bool single = false)
	{
		return CreateAutoDestroyParticle(id, position, time, single, SoundManager.SEID.SEIDMax);
	}

	public Effect CreateAutoDestroyParticle(EffectData.EffectID id, Vector3 position, float time, bool single, SoundManager.SEID playSE = SoundManager.SEID.SEIDMax)
    {
		// With single set, returns null while any effect with this id is still registered in
		// EffectData, so callers that pass single must handle null.
		if (single && 0 < EffectData.GetEffectCount(id))
			return null;

		Effect effectScript = LoadEffect(id, position);

		// Captured by the handler below, which plays par[0] and polls the whole set.
		ParticleSystem[] par = effectScript.GetComponentsInChildren<ParticleSystem>();
		bool playFlg = false;

        // Effect.Update runs this handler each frame. It counts the captured delay down, then
        // plays par[0] and the optional sound once. After that it destroys the object on the first
        // frame in which no child system is playing, and Effect.OnDestroy then unregisters the
        // effect. With a 0.5 s delay and 0.016 s frames, playback starts on the 32nd frame.
        effectScript.Init(() =>
        {
			if (!playFlg)
			{
				time -= Time.deltaTime;
				if (time <= 0f)
				{
					playFlg = true;
					par[0].Play();
					if (playSE != SoundManager.SEID.SEIDMax)
						Singleton<SoundManager>.Instance.PlaySE(playSE);
				}
			} 
			else
			{
				foreach(ParticleSystem par2 in par)
				{
	                if (par2.isPlaying)
                    {
		                return;
                    }
                }
				
				Destroy(effectScript.gameObject);
			}
		},
		id);

		return effectScript;
	}
	
	/// <summary>
	/// ユニットが生成されます
	/// </summary>
	public Transform PlayEffect_GeneUnit(Vector3 world_pos)
    {
		// One shared instance: each call moves and restarts it, and the returned transform belongs
		// to that same instance.
		m_EffectGenerateUnit.transform.position = world_pos;
		m_EffectGenerateUnit.Play();
		return m_EffectGenerateUnit.transform;
	}

	//--------------------------
	// ダメージの大きさ判定エフェクト
	//--------------------------
	/// <summary>
	/// ダメージエフェクトの準備
	/// コンボ終了時に敵の体力の割合の見てエフェクトを決めるのに使われる。
	/// </summary>
	public void SetUpDamageEffect()
    {
        // Three new unparented instances, one per id in m_DamageEffectIndex, replace the array.
        if (m_DamageEffects != null)
            m_DamageEffects = null;

		GameObject newEffect = null;

		m_DamageEffects = new ParticleSystem[3];
		for (int i=0; i< m_DamageEffects.Length; i++)
        {
			newEffect = LoadPrefab(m_DamageEffectIndex[i], false);
            m_DamageEffects[i] = newEffect.particleSystem;
		}
    }

    /// <summary>
    /// 敵の攻撃エフェクトの登録
    /// </summary>
    public void LoadEnemyAtkEffect(int effectID)
    {
        // データベース取得
		var assign = EffectAssignUtil.GetEnemyAttackEffect(effectID);

        // パーティクルロード
        GameObject newEffect = null;
		bool isFind = false;
		ParticleSystem effecPar = null;
		ParticleSystem effecPar_Sub = null;

        // Main effects are reused by name from the cache. Names containing ef_damage count as
        // found, so they are never loaded here, and effecPar stays null unless a cached effect
        // matched.
        if (!string.IsNullOrEmpty(assign.m_MainAtkEffectName))
        {
			foreach (ParticleSystem par in m_EffectEnemyAtk_Main) {
				if(par.name == assign.m_MainAtkEffectName) {
					isFind = true;
					effecPar = par;
					break;
				}
			}
		
			if (assign.m_MainAtkEffectName.Contains ("ef_damage")) {
				isFind = true;
			}
		
			if(!isFind && assign.m_MainAtkEffectName.Length > 0) {
            	newEffect = LoadPrefab(assign.m_MainAtkEffectName, false);
				// Strips Unity's clone suffix so that later lookups by the plain prefab name match
				// this instance.
				newEffect.name = newEffect.name.Replace("(Clone)", string.Empty);
            	effecPar = newEffect.particleSystem;

				// 今全部残しておく
				m_EffectEnemyAtk_Main.Add(effecPar);
			}

        }
		
		isFind = false;
		// Sub effects follow the same cache rule, without the ef_damage exception.
		if (!string.IsNullOrEmpty(assign.m_SubAtkEffectName))
        {
			foreach (ParticleSystem par in m_EffectEnemyAtk_Sub) {
				if(par.name == assign.m_SubAtkEffectName) {
					isFind = true;
					effecPar_Sub = par;
					break;
				}
			}
			
			if(!isFind) {
            	newEffect = LoadPrefab(assign.m_SubAtkEffectName, false);
				newEffect.name = newEffect.name.Replace("(Clone)", string.Empty);
            	effecPar_Sub = newEffect.particleSystem;

				// 今全部残しておく
				m_EffectEnemyAtk_Sub.Add(effecPar_Sub);
			}
        }		

        // 敵の攻撃エフェクトリスト追加
		isFind = false;
		// Registers the pair under the assignment's effect index only if that index is new; for a
		// duplicate, the first registered pair is kept.
		EnemyAtkEffect backEffect;
		// 追加先配列が空の場合はそのまま追加しちゃう
		if( m_EnemyAtkEffectList.Count == 0)
        {
			backEffect = new EnemyAtkEffect(assign.m_EffectIndex, effecPar, effecPar_Sub);
			m_EnemyAtkEffectList.Add(backEffect);
		}
        else
        {
            for (int i = 0; i < m_EnemyAtkEffectList.Count; i++)
            {
                if (m_EnemyAtkEffectList[i].m_Id == assign.m_EffectIndex)
                {
					isFind = true;
                    break;
                }
            }

			// 発見できないのであれば、追加、発見ならなにもしない。
			if (!isFind)
            {
				backEffect = new EnemyAtkEffect(assign.m_EffectIndex, effecPar, effecPar_Sub);
				m_EnemyAtkEffectList.Add(backEffect);
			}

        }

    }

    /// <summary>
    /// 敵攻撃エフェクトの取得
    /// </summary>
    public void GetEnemyEffectData(short id, ref EnemyAtkEffect effectData)
    {
        // Copies the first entry with a matching id into effectData; when none matches, effectData
        // keeps whatever the caller passed in.
        for (int i = 0; i < m_EnemyAtkEffectList.Count; i++)
        {
            if (m_EnemyAtkEffectList[i].m_Id == id)
            {
                effectData = m_EnemyAtkEffectList[i];
                break;
            }
        }

        return;
    }

	/// <summary>
	/// ダメージエフェクトを取得する
	/// 体力全体数の30％以上のダメージなら3番目のエフェクト
	/// 体力全体数の17％以上のダメージなら2番目のエフェクト
	/// 以外のダメージなら1番目のエフェクト
	/// </summary>
	public ParticleSystem GetDamageEffect(float damage)
	{
        ParticleSystem psys = null;
		// The thresholds are strict: with MaxLife 1000, damage 301 picks index 2, 300 picks index
		// 1 and 170 picks index 0. Returns null before SetUpDamageEffect has run.
		float maxLive = Party.MaxLife;
		if (m_DamageEffects != null)
        {
			int num = 0;

			//体力に対する割合でエフェクト最大３まで分岐
			if (maxLive * 0.3f < damage)
            {
				num = 2;
			}
            //体力に対する割合でエフェクト最大３まで分岐
			else if (maxLive * 0.17f < damage)
            {
				num = 1;
			}

            psys = m_DamageEffects[num];
		}


		return psys;
    }

    #region EnemyAtkEffectStruct
    /// <summary>
    /// 敵攻撃エフェクト格納用
    /// </summary>
    [System.Serializable]
    public struct EnemyAtkEffect
    {
        /// <summary>識別ID</summary>
        public short m_Id;
        /// <summary>メイン用</summary>
        public ParticleSystem m_Main;
        /// <summary>サブ用</summary>
        public ParticleSystem m_Sub;

        /// <summary>
        /// Because this is a struct, each assignment copies an entry, so changes to a value
        /// returned by GetEnemyEffectData do not alter the list.
        /// </summary>
        public EnemyAtkEffect(short id, ParticleSystem main, ParticleSystem sub)
        {
            m_Id = id;
            m_Main = main;
            m_Sub = sub;
        }
    }

    #endregion
}
