/*
 * Drives the tree screen's overlay UI: the sliding menu and its collider, the dialogs, two
 * input-blocking colliders, screen fades, and layout shifts for the iPhone5 display. Init runs
 * from Start and turns the full UI mask on. SceneIn later turns it off, shows the tutorial once,
 * and computes the menu collider positions that SetMenuVisible relies on. Every button handler
 * except alignment acts only when IsUIAction is false and no icon asset bundle is loading.
 * IsUIAction is true while any listed dialog is not finished or the tree level-up effect runs. The
 * clock's visibility and the screen-sleep setting follow values in the saved tree data.
 */
using UnityEngine;

public class YorishiroTreeUIManager : MonoBehaviour
{
	/// <summary>
	/// 時計
	/// </summary>
	[SerializeField]
	private UIClock m_UIClock;

	/// <summary>
	/// メニューが表示されているか
	/// </summary>
	private bool m_MenuUIVisible = false;

	/// <summary>
	/// メニュー開閉アニメーション
	/// </summary>
	[SerializeField]
	private Animation m_MenuUIAnim;

	/// <summary>
	/// メニュー開閉アニメーション用オブジェクト
	/// </summary>
	[SerializeField]
	private GameObject m_MenuColliderObj;
	/// <summary>
	/// Offsets from the main camera's position, filled by CalcUIMenuColliderPos during SceneIn;
	/// until then both are zero vectors.
	/// </summary>
	private Vector3 m_MenuUIHideColPos;
	private Vector3 m_MenuUIShowColPos;

	/// <summary>
	/// iPhone5時の誤差の調整座標
	/// </summary>
	[SerializeField]
	private float m_iPhone5UpperOffs;

	/// <summary>
	/// iPhone5時のズレを調整するオブジェクト配列
	/// </summary>
	[SerializeField]
	private GameObject[] m_iPhone5UpperObjects;

	/// <summary>
	/// iPhone5時の誤差の調整座標
	/// </summary>
	[SerializeField]
	private float m_iPhone5UnderOffs;

	/// <summary>
	/// iPhone5時のズレを調整するオブジェクト配列
	/// </summary>
	[SerializeField]
	private GameObject[] m_iPhone5UnderObjecs;

	/// <summary>
	/// ヘッダーUI
	/// </summary>
	[SerializeField]
	private Animation m_HeaderUIAnime;

	/// <summary>
	/// フッターUI
	/// </summary>
	[SerializeField]
	private Animation m_FooterUIAnime;

	/// <summary>
	/// ミドル側のUI
	/// </summary>
	[SerializeField]
	private Animation m_MiddleUIAnime;

	/// <summary>
	/// 対象のダイアログ
	/// </summary>
	[SerializeField]
	private UIDialogBase[] m_Dialogs;

	/// <summary>
	/// バックRTDのダイアログ
	/// </summary>
	[SerializeField]
	private UIDialogYTBackRTD m_BackRTDDialog;

	/// <summary>
	/// ヘルプのダイアログ
	/// </summary>
	[SerializeField]
	private UIDialogYTHelp m_HelpDialog;

	/// <summary>
	/// 図鑑のダイアログ
	/// </summary>
	[SerializeField]
	private UIDialogYTLibrary m_LibraryDialog;

	/// <summary>
	/// 図鑑詳細のダイアログ
	/// </summary>
	[SerializeField]
	private UIDialogYTLibraryDetail m_LibraryDetailDialog;

	/// <summary>
	/// オプションのダイアログ
	/// </summary>
	[SerializeField]
	private UIDialogYTOption m_OptionDialog;

	/// <summary>
	/// ユーザー情報のダイアログ
	/// </summary>
	[SerializeField]
	private UIDialogYTPlayerInfo m_PlayerInfoDialog;

	/// <summary>
	/// ちみシロ工房のダイアログ
	/// </summary>
	[SerializeField]
	private UIDialogChibiFactory m_DialogFactory;

	/// <summary>
	/// ちみシロステータスのダイアログ
	/// </summary>
	[SerializeField]
	private UIDialogChibiStatus m_DialogStatus;

	/// <summary>
	/// 収穫詳細のダイアログ
	/// </summary>
	[SerializeField]
	private UIDialogChibiHarvestDetail m_DialogHarvestDetail;

	/// <summary>
	/// ダイアログ遷移時のマスク
	/// </summary>
	[SerializeField]
	private GameObject m_ScreenMask;

	/// <summary>
	/// ダイアログ遷移時のマスク再生時間
	/// </summary>
	[SerializeField]
	private float m_ScreenMaskTime;

	/// <summary>
	/// アイテム取得時のアニメ
	/// </summary>
	[SerializeField]
	private Animation m_FruitGetAnime;

	/// <summary>
	/// ダイアログ遷移時のマスクアニメ
	/// </summary>
	[SerializeField]
	private Animation m_DlgScreenMaskAnime;

	/// <summary>
	/// 雲のアニメーション
	/// </summary>
	[SerializeField]
	private Animation m_UICloudAnime;

	/// <summary>
	/// 落ち葉アニメ
	/// </summary>
	[SerializeField]
	private ParticleSystem m_FallParticle;

	/// <summary>
	/// ツリーレベルUP演出の動作状況
	/// </summary>
	private bool m_IsTreeLvUP = false;

	/// <summary>
	/// UIを触らせない様にするためのマスクコライダー
	/// </summary>
	[SerializeField]
	private BoxCollider m_UIMaskCollider;

	/// <summary>
	/// UIボタンを触らせない様にするためのマスクコライダー
	/// </summary>
	[SerializeField]
	private BoxCollider m_UIButtonMaskCollider;

	private void Start()
	{
		Init();
	}

	private void Update()
	{
		// Checked every frame so a change to the saved clock setting shows up without a restart;
		// SetVisible is called only when the two differ.
		if (m_UIClock.gameObject.activeSelf != SaveDataManager.m_YTData.m_YTDateTime) {
			m_UIClock.SetVisible( SaveDataManager.m_YTData.m_YTDateTime );
		}
	}

	private void OnDestroy()
	{
		// Undoes the NeverSleep setting that Init applies under the same saved option.
		if (SaveDataManager.m_YTData.m_YTDisplay) {
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
		}
	}

	/// <summary>
	/// UI表示時のメニュー表示座標を計算
	/// </summary>
	private void CalcUIMenuColliderPos()
	{
		float width	= Camera.main.pixelWidth;
		float height = Camera.main.pixelHeight;

		float uiWidth = width / 2f;
		float defHeight = height / 3f;
		int offsY, offsYTop;
		float rate;
		if (SystemUtility.is_iPhone5_Display()) {
			offsYTop = offsY = 0;
			rate = 0.079225354f;
		}
		else {
			// The test is true when the screen is taller than 1.5 times its width; the band of
			// that height is then centred, and the leftover is split top and bottom. For example,
			// at 640x1136, 320 < 378.7, so diff = (1136 - 960) / 2 = 88.
			if (uiWidth < defHeight) {
				float diff = (height - uiWidth * 3) / 2f;
				offsY = offsYTop = (int)diff;
			}
			else {
				offsYTop = offsY = 0;
			}
			rate = 0.09375f;
		}

		// Continuing the 640x1136 case: baseHeight = 1136 - 88 - 88 = 960, and worldHeight = 88 +
		// 0.09375 * 960 = 178 pixels from the bottom. The hidden position uses y = 88.
		float baseHeight = height - offsYTop - offsY;
		float worldHeight = (offsYTop + rate * baseHeight);
		// The point is placed just beyond the near clip plane so it lies in front of the camera.
		// The camera position is subtracted to store it as an offset.
		Vector3 worldPos = Camera.main.ScreenToWorldPoint(new Vector3(width * 0.5f, worldHeight, 
		                                                              Camera.main.nearClipPlane + 0.1f));
		m_MenuUIShowColPos = worldPos - Camera.main.transform.position;

		worldPos = Camera.main.ScreenToWorldPoint(new Vector3(width * 0.5f, offsY, 
		                                                      Camera.main.nearClipPlane + 0.1f));
		m_MenuUIHideColPos = worldPos - Camera.main.transform.position;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Init()
	{
		m_MenuUIVisible = false;

		// iPhone5の場合
		if (SystemUtility.is_iPhone5_Display()) {
			// The offsets are added to the current local positions, so every call to Init shifts
			// these objects again.
			for (int i = 0; i < m_iPhone5UpperObjects.Length; i++) {
				Vector3 pos = m_iPhone5UpperObjects[i].transform.localPosition;
				pos.y += m_iPhone5UpperOffs;
				m_iPhone5UpperObjects[i].transform.localPosition = pos;
			}

			for (int i = 0; i < m_iPhone5UnderObjecs.Length; i++) {
				Vector3 pos = m_iPhone5UnderObjecs[i].transform.localPosition;
				pos.y += m_iPhone5UnderOffs;
				m_iPhone5UnderObjecs[i].transform.localPosition = pos;
			}

			SystemUtility.SetScal_Y(m_ScreenMask.transform, 1136f);
		}

		// ディスプレイ常時ON
		if (SaveDataManager.m_YTData.m_YTDisplay) {
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
		}

		m_IsTreeLvUP = false;
		// あらかじめ入力をはじいておく
		SetUIMaskEnable(true);
	}

	/// <summary>
	/// 時計の表示
	/// </summary>
	public void SetClockVisible(bool visible)
	{
		m_UIClock.SetVisible( visible );
	}

	/// <summary>
	/// メニューの表示
	/// </summary>
	public void SetMenuVisible(bool visible)
	{
		// Returning on no change keeps a repeated request from replaying the slide animation or
		// moving the collider.
		if (m_MenuUIVisible == visible) {
			return;
		}

		m_MenuUIVisible = visible;

		if (visible) {
			m_MenuUIAnim.Play("YTUI_UIMenu_in");
			// The collider moves at once to the stored show or hide position, while the animation
			// plays over time.
			m_MenuColliderObj.transform.localPosition = m_MenuUIShowColPos;
		}else {
			m_MenuUIAnim.Play("YTUI_UIMenu_out");
			m_MenuColliderObj.transform.localPosition = m_MenuUIHideColPos;
		}
	}

	/// <summary>
	/// UIを操作中かどうか
	/// ボタン操作やアニメーション中などを含めた条件
	/// </summary>
	public bool IsUIAction()
	{
		// ダイアログウィンドウが開かれてる
		if (CheckOpenDialog()) {
			return true;
		}
		// 木のレベルアップ演出中
		if( IsTreeLvUP() ){
			return true;
		}

		return false;
	}

	/// <summary>
	/// ダイアログウィンドウが開かれているか
	/// </summary>
	public bool CheckOpenDialog()
	{
		if (m_Dialogs == null) {
			return false;
		}
		for (int i = 0; i < m_Dialogs.Length; ++i) {
			// A null array counts as no open dialog. Otherwise the first dialog that has not
			// reached its end makes the result true.
			if (!m_Dialogs[i].IsEnd()) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 木のレベルアップ演出開始
	/// </summary>
	public void StartTreeLvUP()
	{
		m_IsTreeLvUP = true;

		// あらかじめ入力をはじいておくようにする
		SetUIMaskEnable(true);
	}

	/// <summary>
	/// 木のレベルアップ演出が終了した
	/// </summary>
	public void EndTreeLvUP()
	{
		m_IsTreeLvUP = false;

		// 入力をはじいていたのを止める
		SetUIMaskEnable(false);
	}

	/// <summary>
	/// 木のレベルアップ演出中？
	/// </summary>
	/// <returns>
	/// 真：演出中、偽：演出中ではない
	/// </returns>
	public bool IsTreeLvUP()
	{
		return m_IsTreeLvUP;
	}

	/// <summary>
	/// ダイアログ遷移時のマスクイン
	/// </summary>
	public void PlayScreenMask_In(bool white)
	{
		// The fade runs in the shared ResidentManager over m_ScreenMaskTime; IsPlayScreenMask
		// reports when it finishes.
		Singleton< ResidentManager >.Instance.FadeIn(m_ScreenMaskTime);
	}

	/// <summary>
	/// ダイアログ遷移時のマスクアウト
	/// </summary>
	public void PlayScreenMask_Out(bool white)
	{
		// The local mask object is activated before the fade; the color argument only picks black
		// or white.
		m_ScreenMask.SetActive(true);

        if( white == false ){
    		Singleton< ResidentManager >.Instance.FadeOutColor(m_ScreenMaskTime, Color.black, false );
        }else{
            Singleton< ResidentManager >.Instance.FadeOutColor(m_ScreenMaskTime, Color.white, false );
        }
	}

	/// <summary>
	/// ダイアログ遷移時のマスク動作中？
	/// </summary>
	public bool IsPlayScreenMask()
	{
		// Reports true until the ResidentManager says its current fade has ended.
		return !Singleton< ResidentManager >.Instance.isEffectEnd;
	}

	/// <summary>
	/// ちみシロステータス画面を開く
	/// </summary>
	/// <param name="touchAI">ChibiAI</param>
	public bool OpenChibishiroStatus(ChibiAI touchAI )
	{
		if ( !IsUIAction() && !Singleton< IconAssetBundleManager >.Instance.IsLoading() ){
			if( null != touchAI ){
				// The status dialog opens, with its sound, only when the touched unit accepts the
				// touch wait. The result is true only in that case, so callers can tell whether
				// the touch was used.
				if( touchAI.SetTouchWait( true )==true ){
					Singleton< SoundManager >.Instance.PlaySE( SoundManager.SEID.SEIDPanelSelect );
					m_DialogStatus.DialogOpen( touchAI );

					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// ゲットしたアイテムアニメを再生
	/// </summary>
	public void PlayFruitGetAnime()
	{
		if (m_FruitGetAnime != null) {
			if (m_FruitGetAnime.isPlaying) {
				// Stopping first rewinds the clip, so a repeat call starts the effect over instead
				// of leaving it mid-play.
				m_FruitGetAnime.Stop();
			}
			m_FruitGetAnime.Play("Ytr_Add");
		}
	}

	/// <summary>
	/// ダイアログを開くマスクのアニメが再生中か
	/// </summary>
	public bool IsDlgScreenMaskPlaying()
	{
		return m_DlgScreenMaskAnime.isPlaying;
	}

	/// <summary>
	/// ダイアログを開くマスクを表示して操作時間を伸ばす
	/// </summary>
	public void ShowDlgScreenMask()
	{
		if (m_DlgScreenMaskAnime != null) {
			// Same stop-then-play pattern as the fruit effect; HideDlgScreenMask plays the second
			// clip the same way.
			if (m_DlgScreenMaskAnime.isPlaying) {
				m_DlgScreenMaskAnime.Stop();
			}
			m_DlgScreenMaskAnime.Play("YTUI_ScreenMask_1");
		}
	}

	/// <summary>
	/// ダイアログを開くマスクを非表示して操作時間を戻す
	/// </summary>
	public void HideDlgScreenMask()
	{
		if (m_DlgScreenMaskAnime != null) {
			if (m_DlgScreenMaskAnime.isPlaying) {
				m_DlgScreenMaskAnime.Stop();
			}
			m_DlgScreenMaskAnime.Play("YTUI_ScreenMask_2");
		}
	}

	/// <summary>
	/// ヘッダーフッターのUIアニメを再生
	/// </summary>
	public void StartUIInAnimation()
	{
		// Each part is optional; a missing animation is skipped without affecting the others.
		if (m_HeaderUIAnime != null) {
			m_HeaderUIAnime.Play("YTUI_HeaderUI_in");
		}

		if (m_FooterUIAnime != null) {
			m_FooterUIAnime.Play("YTUI_FooterUI_in");
		}

		if (m_MiddleUIAnime != null) {
			m_MiddleUIAnime.Play("YTUI_MiddleUI_in");
		}

	}

	/// <summary>
	/// シーン開始演出
	/// </summary>
	public void SceneIn()
	{
		// 雲を流す
		if (m_UICloudAnime != null) {
			m_UICloudAnime.Play("Cloud_move3");
		}

		// 落ち葉発動！
		if (m_FallParticle != null) {
			m_FallParticle.Play();
		}

		// The input mask that Init enabled is released here.
		SetUIMaskEnable(false);

		// 初回起動
		if (SaveDataManager.m_YTData.m_YTTutorial) {
			// チュートリアルの表示
			Singleton< SoundManager >.Instance.PlaySE( SoundManager.SEID.SEIDPanelSelect );
			m_HelpDialog.DialogOpen();
			SaveDataManager.m_YTData.m_YTTutorial = false;
			SaveDataManager.Save ();
		}

		// The collider positions are computed here, not in Init, and the collider starts at the
		// hidden position to match the closed menu.
		CalcUIMenuColliderPos();
		m_MenuColliderObj.transform.localPosition = m_MenuUIHideColPos;
	}

	/// <summary>
	/// UIボタンを触らせない様にするかどうか
	/// </summary>
	/// <param name="enable">真：触らせない、偽：解除</param>
	public void SetUIButtonMaskEnable(bool enable)
	{
		// This collider covers the UI buttons only; SetUIMaskEnable controls the separate full-UI
		// collider. In both, enabled means input is blocked.
		m_UIButtonMaskCollider.enabled = enable;
	}

	/// <summary>
	/// UIボタンを触らせない様にしているかどうかを返す
	/// </summary>
	/// <returns>真：触らせない、偽：解除</returns>
	public bool IsUIButtonMaskEnable()
	{
		return m_UIButtonMaskCollider.enabled;
	}

	/// <summary>
	/// UIを触らせない様にするかどうか
	/// </summary>
	/// <param name="enable">真：触らせない、偽：解除</param>
	public void SetUIMaskEnable(bool enable)
	{
		m_UIMaskCollider.enabled = enable;
	}

	/// <summary>
	/// UIを触らせない様にしているかどうかを返す
	/// </summary>
	/// <returns>真：触らせない、偽：解除</returns>
	public bool IsUIMaskEnable()
	{
		return m_UIMaskCollider.enabled;
	}

	/// <summary>
	/// ダイアログの強制クローズ
	/// </summary>
	public void RequestAllDialogClose()
	{
		// A null array gives zero iterations, and null entries are skipped.
		int sum = (m_Dialogs == null) ? 0 : m_Dialogs.Length;
		for (int i=0; i<sum; ++i) {
			UIDialogBase iDlg = m_Dialogs[i];
			if (null == iDlg) {
				continue;
			}

			// 表示中のダイアログのみ
			if (iDlg.IsStatus() == UIDialogBase.eDialogState.OPEN || iDlg.IsStatus() == UIDialogBase.eDialogState.SHOW) {
				iDlg.CloseRequest();
			}
		}
	}

	#region UIボタン
	/// <summary>
	/// UIメニューボタンタッチ処理
	/// </summary>
	public void OnTouch_UIButtonMenu()
	{
		if ( !IsUIAction() && !Singleton< IconAssetBundleManager >.Instance.IsLoading() ){
			Singleton< SoundManager >.Instance.PlaySE( SoundManager.SEID.SEIDButtonOK );

			// Each touch toggles the menu, and SetMenuVisible plays the matching slide.
			SetMenuVisible(!m_MenuUIVisible);
		}
	}

	/// <summary>
	/// 工房ダイアログの表示
	/// </summary>
	public void OnButton_UIButtonFactory()
	{
		if ( !IsUIAction() && !Singleton< IconAssetBundleManager >.Instance.IsLoading() ){
			Singleton< SoundManager >.Instance.PlaySE( SoundManager.SEID.SEIDPanelSelect );
			m_DialogFactory.DialogOpen();
		}
	}

	/// <summary>
	/// ヘルプボタンタッチ処理
	/// </summary>
	public void OnTouch_UIButtonHelp()
	{
		if ( !IsUIAction() && !Singleton< IconAssetBundleManager >.Instance.IsLoading() ){
			Singleton< SoundManager >.Instance.PlaySE( SoundManager.SEID.SEIDPanelSelect );
			m_HelpDialog.DialogOpen();
		}
	}


	/// <summary>
	/// 図鑑ボタンタッチ処理
	/// </summary>
	public void OnTouch_UIButtonLibrary()
	{
		if ( !IsUIAction() && !Singleton< IconAssetBundleManager >.Instance.IsLoading() ){
			Singleton< SoundManager >.Instance.PlaySE( SoundManager.SEID.SEIDPanelSelect );
			m_LibraryDialog.DialogOpen();
		}
	}

	/// <summary>
	/// オプションボタンタッチ処理
	/// </summary>
	public void OnTouch_UIButtonOption()
	{
		if ( !IsUIAction() && !Singleton< IconAssetBundleManager >.Instance.IsLoading() ){
			Singleton< SoundManager >.Instance.PlaySE( SoundManager.SEID.SEIDPanelSelect );
			m_OptionDialog.DialogOpen();
		}
	}

	/// <summary>
	/// RTDへ戻るボタンタッチ処理
	/// </summary>
	public void OnTouch_UIButtonToRTD()
	{
		if ( !IsUIAction() && !Singleton< IconAssetBundleManager >.Instance.IsLoading() ){
			Singleton< SoundManager >.Instance.PlaySE( SoundManager.SEID.SEIDPanelSelect );
			m_BackRTDDialog.DialogOpen();
		}
	}

	/// <summary>
	/// 整列ボタンタッチ処理
	/// </summary>
	public void OnTouch_UIButtonAlignment()
	{
		// Unlike the other handlers, this one plays its sound and starts the parade without
		// checking IsUIAction or asset loading.
		Singleton< SoundManager >.Instance.PlaySE( SoundManager.SEID.SEIDPanelSelect );

		ChibishiroManager.StartParade();
	}
	#endregion
}
