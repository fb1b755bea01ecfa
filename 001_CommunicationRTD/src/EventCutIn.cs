/*
 * Shows timed cut-in banners: SetEvent queues master-data entries and wakes the object, and Update
 * counts frames at 60 per second while anything is queued or showing, promoting each entry whose
 * start_msec has been reached. A small phase machine then waits for any running cutin_out
 * animation, lays the banner out through SetUp and SetCriticalBG, and keeps it up until end_msec.
 * It then plays cutin_out, and once the queue is empty it clears and deactivates itself.
 * ClearEvent and EventEnd cut the sequence short, and an entry that starts while another is
 * current replaces it.
 */
using UnityEngine;
using System.Collections.Generic;

// ==================================================
// クラス定義
// ==================================================

// クリティカルカットイン
public class EventCutIn : MonoBehaviour {

	// フェーズ
	public enum PHASE {
		READY = 0,	// 待機
		START,		// 開始
		PLAYING,	// 表示中
		END,		// 終了
		MAX,
	};

	// 自身のフェーズ
	private EventCutIn.PHASE m_Phase = EventCutIn.PHASE.READY;

	// 通常・スペシャル用のGameObject
	[SerializeField]private UISprite m_SpriteBG;
	[SerializeField]private UISprite m_SpriteChara;
	[SerializeField]private UILabel  m_Label;
	[SerializeField]private ParticleSystem m_Effect_Critical;

	private int	m_FrameStart;
	private int	m_FrameEnd;
	public bool mb_Effect; // エフェクト演出用フラグ

	// イベント制約リスト
	private List<MasterDataRTD.EventCutinMaster.CutinMaster> m_EntryEventList = new List<MasterDataRTD.EventCutinMaster.CutinMaster>(4);

	// 現在のイベント制約
	private MasterDataRTD.EventCutinMaster.CutinMaster m_CurEvent = null;

	// カットタイマー
	private int		m_Timer = 0;

	// カットタイマー(float)
	private float	m_Timer_f = 0f;

	// Y座標
	private float	m_Pos_Y = 0f;
	
	// animation名
	private readonly string OUT_ANIM_NAME = "cutin_out";

	// 通常カットインのデフォルト値
	private Vector3 	m_NormalCutinPos = new Vector3(-323.5f, -1.11f, -21f);
	private Vector3 	m_NormalCutinSize = new Vector3(89f, 38f, 0f);
	private Vector3	m_NormalBgSize = new Vector3(640f, 81f, 0f);
	private Vector3	m_NormalTextSize = new Vector3(40f, 40f, 0f);

	// クリティカルカットインのデフォルト値
	private Vector3	m_CriticalCutinPos = new Vector3(-363.17f,0.4635f,-21f);
	private Vector3	m_CriticalCutinSize = new Vector3(133.4f, 76.7f, 0f);
	private Vector3	m_CriticalBgSize = new Vector3(640f, 163f, 0f);
	private Vector3	m_CriticalTextSize = new Vector3(52f, 52f, 0f);
	

	// 通常カットインのアトラス格納先
	[SerializeField] UIAtlas	m_NormalCutinAtlas;

	// クリティカルカットインのアトラス格納先
	[SerializeField] UIAtlas	m_CriticalCutinAtlas;
		
	// イベント制約の設定
	public void SetEvent(MasterDataRTD.EventCutinMaster.CutinMaster data) {
		// Entries are compared against the shared frame timer, which only runs while something is
		// queued or current and which ClearEvent resets, so start and end values count from the
		// last clear rather than from this call.
		m_EntryEventList.Add(data);

		// リストにはいっていたら次の更新で表示される
		if(gameObject.activeSelf == false) {
			gameObject.SetActive(true);
		}

		// 通常状態
		m_Phase = EventCutIn.PHASE.READY;
	}

	// イベント制約のクリア
	public void ClearEvent() {
		// OUTアニメ
		if(m_Phase != EventCutIn.PHASE.END
		&& m_Phase != EventCutIn.PHASE.READY) {
			// cutin_out is not restarted if it is already running, so repeated clears do not jump
			// the animation back to its start.
			if(animation.IsPlaying(OUT_ANIM_NAME) == false) {
				animation.Play(OUT_ANIM_NAME);
			}
		}

		// With the timer back at zero, entries added afterwards measure their start and end values
		// from zero again.
		m_Timer		= 0;
		m_Timer_f	= 0f;
		m_CurEvent = null;
		m_EntryEventList.Clear();
	}

	public void Update() {
		if(m_EntryEventList.Count > 0 || m_CurEvent != null) {
			// Elapsed seconds become 60-per-second frames: after 0.5 s the float reaches 30,
			// m_Timer becomes 30, and an entry with start_msec 30 starts on this frame.
			m_Timer_f += Time.deltaTime * 60f;
			m_Timer = Mathf.FloorToInt(m_Timer_f);
			for(int i = 0; i < m_EntryEventList.Count; i++) {
				// 開始
				if(m_EntryEventList[i].start_msec <= m_Timer) {
					// すでに再生中だったら、強制終了
					if(m_CurEvent != null) {
						Debug.LogWarning(">Insert Event : "+gameObject.name);

						// A newer entry replaces the current one. If the current one was visible,
						// cutin_out plays, and the START phase below waits for it to finish before
						// showing the new banner.
						m_CurEvent = null;
						if(m_Phase == EventCutIn.PHASE.PLAYING) {
							animation.Play(OUT_ANIM_NAME);
						}
					}else {
						Debug.LogWarning(">Start Event : "+gameObject.name);
					}
					m_CurEvent = m_EntryEventList[i];
					m_EntryEventList.RemoveAt(i);
					m_Phase = EventCutIn.PHASE.START;
				}	
			}	
		}

		// 簡易ステートマシーン
		switch(m_Phase) {
		case EventCutIn.PHASE.START:
			// SetUp runs only after cutin_out has finished, so a new layout never overwrites a
			// banner that is still animating out.
			if(animation.IsPlaying(OUT_ANIM_NAME) == false) {
				if(m_CurEvent != null) {
					SetUp();
					m_Phase = EventCutIn.PHASE.PLAYING;
				}
			}
			break;

		case EventCutIn.PHASE.PLAYING:
			// 延長可能
			if(m_CurEvent.end_msec <= m_Timer) {
				animation.Play(OUT_ANIM_NAME);
				m_Phase = EventCutIn.PHASE.END;
			}
			break;
			
		case EventCutIn.PHASE.END:
			// すでにリストにない
			if(animation.IsPlaying(OUT_ANIM_NAME) == false 
			&& m_EntryEventList.Count <= 0) {
				// Waiting for an empty queue keeps the object active while more entries are
				// pending. The phase is END here, so ClearEvent only resets state and plays no
				// second out animation.
				ClearEvent();
				gameObject.SetActive(false);
				m_Phase = EventCutIn.PHASE.READY;
			}
			break;
		}
	}

	// 再生
	private void SetUp() {
		// スキル演出が有効の場合は非表示
		if(Util.CHK_BIT(m_CurEvent.flag, 4) == false) {

			// The character sprite draws from the atlas held by ResidentManager, and that atlas is
			// reassigned only when it differs.
			if(m_SpriteChara.atlas != Singleton<ResidentManager>.Instance.m_EveCutInAtlas) {
				m_SpriteChara.atlas = Singleton<ResidentManager>.Instance.m_EveCutInAtlas;
			}

			transform.localPosition = new Vector3(0, m_Pos_Y, 0);
			transform.localScale = Vector3.one;

			// BG切り替え
			SetCriticalBG( Util.CHK_BIT(m_CurEvent.flag, 8), false );

			// Unit cut-ins are renamed to "C" followed by what ConvertMDBIconNameToFlagNo returns.
			// Critical ones then get "_critical" appended, so "C" plus n becomes "C" plus n plus
			// "_critical".
			string iconName = m_CurEvent.icon;
			if (CutinAssetBundleManager.IsUnitCutin(ref iconName))
			{
				iconName = "C" + CutinAssetBundleManager.ConvertMDBIconNameToFlagNo(iconName);
			}


			// spriteの設定
			if( Util.CHK_BIT(m_CurEvent.flag, 8) ){
				iconName = iconName + "_critical";
				m_SpriteChara.spriteName = iconName;
			}else{
				m_SpriteChara.spriteName = iconName;
				// PixelPerfect調整
				m_SpriteChara.MakePixelPerfect();
			}


			// アニメーション開始
			m_Label.animation.Stop();
			// Stopping first makes the Play calls below restart from the beginning, using the
			// default clips that SetCriticalBG has just chosen.
			m_SpriteBG.animation.Stop();
			m_SpriteChara.animation.Stop();


			// 描画ON
			m_Label.enabled			= true;
			m_Label.text			= m_CurEvent.text;

			m_Label.animation.Play();
			m_SpriteBG.animation.Play();
			m_SpriteChara.animation.Play();

			// エフェクト演出があれば再生
			if( Util.CHK_BIT(m_CurEvent.flag, 1) ) {
				// The effect takes the banner's local position, including the Y value set through
				// pos_y.
				m_Effect_Critical.transform.localPosition = transform.localPosition;
				m_Effect_Critical.Play ();
			}

		}
		else {
			// When the check on flag value 4 fails, the banner is never shown. END lets Update
			// deactivate the object once cutin_out is idle and the queue is empty.
			m_Phase = EventCutIn.PHASE.END;
		}
	}


	public void EventEnd() {
		// Only a START or PLAYING cut-in is ended. Because the phase is already END, ClearEvent
		// skips the out animation, and Update deactivates the object on a later frame.
		if(m_Phase != EventCutIn.PHASE.END
		&& m_Phase != EventCutIn.PHASE.READY) {
			m_Phase = EventCutIn.PHASE.END;
			ClearEvent();
		}
	}	


	// アクセサ
	public float pos_y{set{m_Pos_Y = value;}}


	//
	// カットインに使用するアトラスを差し替え
	// 差し替えることであらゆるアートに対応可能
	//
	public void	SettingCutinAtlas( UIAtlas cutin_atlas, Vector2 bgSize, Vector2 textSize, Vector2 charaSize ) {

		// Scales are written with z set to 0, the same as the default size fields.
		m_SpriteBG.atlas = cutin_atlas;
		m_SpriteBG.transform.localScale = new Vector3( bgSize.x , bgSize.y , 0 );
		m_Label.transform.localScale = new Vector3( textSize.x , textSize.y , 0 );
		m_SpriteChara.transform.localScale = new Vector3( charaSize.x , charaSize.y , 0 );

	}

		
	// クリティカルの際は、カットインのBGを差し替える
	public void SetCriticalBG( bool flag, bool isBattle ) {

		const string	cutin_anim_name = "cutin_text_in";
		const string	chara_anim_name = "cutin_chara_in";


		// クリティカルの時
		if( flag ) {
			// アトラスを差し替える
			m_SpriteBG.atlas = m_CriticalCutinAtlas;
			m_SpriteBG.spriteName = "super_cutin";


			m_SpriteBG.transform.localScale = m_CriticalBgSize;
			m_Label.transform.localScale = m_CriticalTextSize;
			// Critical banners always use the "_6" variants of both clips. isBattle only changes
			// the text clip of the normal banner.
			m_Label.animation.clip = m_Label.animation.GetClip(cutin_anim_name + "_6");


			m_SpriteChara.transform.parent.localPosition = m_CriticalCutinPos;
			m_SpriteChara.transform.localScale = m_CriticalCutinSize;
			m_SpriteChara.animation.clip = m_SpriteChara.animation.GetClip(chara_anim_name + "_6");

		}
		// 通常カットインの時
		else {

			// アトラスを差し替える
			m_SpriteBG.atlas = m_NormalCutinAtlas;
			m_SpriteBG.spriteName = "comB_cutin_bg";
			

			m_SpriteBG.transform.localScale = m_NormalBgSize;
			m_Label.transform.localScale = m_NormalTextSize;
			if( isBattle ) {
				// バトル画面時なら、小さめのアニメーションにする
				m_Label.animation.clip = m_Label.animation.GetClip(cutin_anim_name);
			}
			else {
				m_Label.animation.clip = m_Label.animation.GetClip(cutin_anim_name + "_6");
			}

	
			// The position is applied to the character sprite's parent, while the scale below is
			// applied to the sprite itself.
			m_SpriteChara.transform.parent.localPosition = m_NormalCutinPos;
			m_SpriteChara.transform.localScale = m_NormalCutinSize;
			m_SpriteChara.animation.clip = m_SpriteChara.animation.GetClip(chara_anim_name);


			// PixelPerfect調整(かかる処理で縮めているため、バトル画面などで処理を走らせると変になる)
			m_SpriteChara.MakePixelPerfect();
		}

	}


}
