/*
 * Shows a tutorial message in an animated dialog and locks other UI through SelectPanelManager
 * while it is open. OpenMessage looks its text up in GameText, while OpenMessage_Direct uses it as
 * given; both set the lock, play the open clip and mark the dialog open. ClickOK reverses this and
 * clears TutorialManager.hybrid and DialogEnable. Update also releases the lock whenever no clip
 * is playing while hybrid is set.
 */
using UnityEngine;

public class TutorialDialog : MonoBehaviour
{
	public Animation		Anime;	// アニメーション
	public UILabel		Message;
	public UILabel		Button;
	bool					m_isOpen = false;		// ダイアログが現在開かれているか

	//-----------------------------------------------
	/*!
	 @brief	起動時（閉じた状態にする）
	*/
	//-----------------------------------------------
	void Awake() 
	{
		// Playing the close clip on wake leaves the dialog in its closed pose before any message
		// is opened.
		Anime.Play( "dialog_questInfo_close" );	// 閉じておく
	}

	//-----------------------------------------------
	/*!
	 @brief	操作ロジック
	*/
	//-----------------------------------------------
	public void	ClickOK()
	{
		// 開いていなければ何もしない
		if( m_isOpen == false )
			return;

		// SE再生
		SoundManager.Instance.PlaySE( SoundManager.SEID.SEIDButtonOK );

		// その他UIのロック解除
		SelectPanelManager.Instance.SetSystemLock(false);
	
		// 閉じるアニメーション
		Anime.Play( "dialog_questInfo_close");		
		TutorialManager.hybrid = false;
		TutorialManager.DialogEnable = false;
		m_isOpen = false;
	}

	//-----------------------------------------------
	/*!
	 @brief	メッセージを開く
	*/
	//-----------------------------------------------
	public void	OpenMessage( string message )
	{
		// その他UIのロック設定
		SelectPanelManager.Instance.SetSystemLock(true);

		// 初期化
		Message.text	= GameText.Get( message );
		Button.text		= GameText.Get( "BTN_HAI" );

		// アニメーション再生
		Anime.Play( "dialog_questInfo_open" );
		m_isOpen		= true;
	}
	// ダイレクトで文字をセットして開く
	public void OpenMessage_Direct( string msg )
	{
		// その他UIのロック設定
		SelectPanelManager.Instance.SetSystemLock(true);
		// 初期化
		Message.text	= msg;
		Button.text		= GameText.Get( "BTN_HAI" );
		// アニメーション再生
		Anime.Play( "dialog_questInfo_open" );
		m_isOpen		= true;
		
	}


	//-----------------------------------------------
	/*!
	 　@brief	アクションポイントゲージイベント時だけ、強制的にメッセージを閉じる
	*/
	//-----------------------------------------------
	public void Update()
	{
		// ハイブリットロックされているのに、Animeが再生されていない場合
		// それはActionUIのイベント時しかないので、問答無用で解除する。
		if( Anime.isPlaying == false && TutorialManager.hybrid == true )
		{
			// その他UIのロック解除
			SelectPanelManager.Instance.SetSystemLock( false );
			TutorialManager.hybrid = false;
		}
	}

	//-----------------------------------------------
	/*!
	 @brief	アニメーションが閉じきっているか調べる
	 @retval	true	閉じきっている
	 @retval	false	次のメッセージを開くことができない
	*/
	//-----------------------------------------------
	public bool	IsClosed()
	{
		bool result = false;

		// Both checks are needed because m_isOpen turns false in ClickOK while the close clip is
		// still playing.
		if(	m_isOpen	==	false	&&
			Anime.isPlaying == false )
		{
			result = true;
		}

		return result;
	}
}
