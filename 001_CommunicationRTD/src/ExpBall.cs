/*
 * Plays a three-phase particle effect: a timed appearance, an idle phase and a pickup, each with
 * its own group of child particle systems. Awake sets up and hides every group, and Init shows the
 * first. Update counts the first phase down, then switches to the idle group and turns itself off.
 * SetAlpha drives the pickup and the reset.
 */
using UnityEngine;

/// <summary>
/// 経験値玉.
/// </summary>
public class ExpBall : MonoBehaviour {

	/// <summary>
	/// エフェクトデータセット.データ設定.
	/// </summary>
	[System.Serializable]
	class DataSet {

		[SerializeField]
		private GameObject m_RootObj;

		//発生エフェクト.
		[SerializeField]
		private ParticleSystem[] m_Particle;
		private float m_LifeTimeMax = 0.0f;
		[SerializeField]
		private float m_LifeTime = 1.0f;	//寿命.

		public void Init(){
			// Collects every ParticleSystem under the root and keeps the longest duration among
			// them in m_LifeTimeMax.
			m_Particle = m_RootObj.GetComponentsInChildren<ParticleSystem>();
			if( m_Particle != null ){
				//ライフタイムを調査.
				for( int i = 0; i < m_Particle.Length; i++ ){
					if( m_LifeTimeMax < m_Particle[i].duration ){
						m_LifeTimeMax = m_Particle[i].duration;
					}
				}
			}
		}

		//アクセス.
		public ParticleSystem[] particles { get{ return m_Particle; } }
		public GameObject rootObjct { get { return m_RootObj; } }

		//機能.
		public float GetActiveTime(){
			float result = m_LifeTime;
			if( m_LifeTime > m_LifeTimeMax ){
				m_LifeTime = m_LifeTimeMax;
			}
			return result;
		}
	};

	//状態.
	private enum E_STATE {
		BORN = 0,	//生成.
		STAY,		//待機.
		GET,		//取得.
		MAX,
	};

	/// <summary>
	/// Indexed by state value, so the appearance, idle and pickup groups must sit at indices 0, 1
	/// and 2.
	/// </summary>
	[SerializeField]
	private DataSet[] m_DataSet;
	private E_STATE	m_State = E_STATE.BORN;
	private int		m_ActiveID = 0;
	private DataSet m_ActiveDataSet = null;
	private float	m_ActiveTime = 0.0f;
	private bool	mb_Hide = false;

	void Awake () {
		//全データの初期化.
		for( int i = 0; i < m_DataSet.Length; i++ ){
			m_DataSet[i].Init();
			// With every group hidden first, only the group Init turns on is visible.
			m_DataSet[i].rootObjct.SetActive(false);
		}

		Init();
	}

	
	void Start () {
	}

	//初期化.
	public void Init(){
		m_State = E_STATE.BORN;
		//最初の有効データを設定.
		m_ActiveDataSet = m_DataSet[(int)E_STATE.BORN];
		m_ActiveDataSet.rootObjct.SetActive(true);
		m_ActiveTime = m_ActiveDataSet.GetActiveTime();

		//エフェクトの再生.
		PlayActiveParticle();

		//受付開始.
		this.enabled = true;
	}

	//エフェクト停止.
	public void StopActiveParticle(){
		m_ActiveDataSet.rootObjct.SetActive(false);
		this.enabled = false;
	}

	//エフェクト一時停止.
	public void PauseActiveParticle(){
		for( int i = 0; i < m_ActiveDataSet.particles.Length; i++ ){
			m_ActiveDataSet.particles[i].Pause();
		}
		this.enabled = false;
	}
	
	//現在の状態のエフェクト再生.
	private void PlayActiveParticle(){
		for( int i = 0; i < m_ActiveDataSet.particles.Length; i++ ){
			m_ActiveDataSet.particles[i].Play();
		}
	}

	void Update () {
		switch (m_State) {
		//生誕.
		case E_STATE.BORN:
			m_ActiveTime -= Time.deltaTime;
			if( m_ActiveTime <= 0.0f ){
				//現在のエフェクトを非表示.
				int index = (int)m_State;
				m_DataSet[index].rootObjct.SetActive(false);

				//待機エフェクトに切り替え.
				index++;
				// Index 0 plus one selects the idle group.
				m_ActiveDataSet = m_DataSet[index];
				m_ActiveDataSet.rootObjct.SetActive(true);
				m_ActiveTime = m_ActiveDataSet.GetActiveTime();
				PlayActiveParticle();
				//次状態へ.
				m_State = E_STATE.STAY;
			}
			break;

		//待機.
		case E_STATE.STAY:
			// Nothing changes while idle, so the component stops its own Update.
			this.enabled = false;
			break;

		//取得.
		case E_STATE.GET:
			//各エフェクトを調査.
			bool isNoPlay = true;
			// The group ends only when none of its particle systems is playing.
			for( int i = 0; i < m_ActiveDataSet.particles.Length; i++ ){
				if( m_ActiveDataSet.particles[i].isPlaying ){
					isNoPlay = false;
					break;
				}
			}

			//全エフェクトが再生終了していたら表示を消す.
			if( isNoPlay )
			{
				m_ActiveDataSet.rootObjct.SetActive(false);
				this.enabled = false;
			}
			break;
		}//switch (m_State)
	}

	//取得.
	public void Get(){
		//現在の状態を非表示.
		m_ActiveDataSet.rootObjct.SetActive(false);

		//状態を切り替え.
		m_State = E_STATE.GET;
		int index = (int)m_State;
		m_ActiveDataSet = m_DataSet[index];
		m_ActiveDataSet.rootObjct.SetActive(true);

		//全エフェクトの再生.
		PlayActiveParticle();
	}

	/// <summary>
	/// 表示状態を設定する.完全に見えなかったら停止.
	/// </summary>
	/// <param name="alpha">表示状態.</param>
	public void SetAlpha(float alpha){
		// Alpha 0.5 calls Get once; repeats are ignored in GET. Alpha 1.0 then calls Init and
		// restarts the appearance.
		if (alpha <= 0.99f) {
			if( m_State != E_STATE.GET ){
				Get();
			}
		} else {
			//最初の状態に戻す.
			if( m_State == E_STATE.GET ){
				Init();
			}
		}
	}
}
