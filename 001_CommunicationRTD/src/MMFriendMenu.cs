/// <summary>
/// Friend menu hub. Update fetches the friend data from the server unless ClientData already
/// reports it as newest. If the server answers with a restart code, it redownloads the master data
/// and fetches again. It then fills the labels for friends, posts and applications, opens the menu,
/// and sends each button tap to the matching friend screen through MainMenu.ChangeMenu.
/// </summary>
public class MMFriendMenu : UIMenuCtrl
{
	//フレンドの数を表示するオブジェクト
	public UILabel m_FriendNum;
	//投稿のフレンドの数を表示するオブジェクト
	public UILabel m_PostNum;
	//申請中の数を表示するオブジェクト
	public UILabel m_ApplyNum;
	//フレンドの投稿があるときに表示するオブジェクト
	public UISprite m_PostNew;
	//増減を表示する矢印(上下)
	public UISprite m_NoticeFriend;
	public UISprite m_NoticePost;
	public UISprite m_NoticeApply;

	protected override void Start()
	{
		base.Start();
	}

	//初期化
	public override void Reset()
	{
		base.Reset();

		m_MyMode         = UIMainMenu.MENU_MODE.FRIEND_MENU;
		m_BackMode       = UIMainMenu.MENU_MODE.FRIEND_MENU;
		m_TitleKey       = "MT_FRIEND_MENU";
		m_UnderMessageKey= "MS_FRIEND_MENU";
		m_HelpKey        = "MH_FRIEND_MENU";
	}

	//更新
	protected void Update()
	{
		if( !BaseUpdate() )
		{
			return;
		}

		switch( m_Mode )
		{
		case 0:
			// When ClientData already holds the newest friend data, the fetch is skipped and the
			// counts are shown straight away.
			if( ClientData.IsNewestFriends() )
			{
				m_Mode = 3;
			}
			else
			{
				m_Mode++;
			}
			break;
		case 1:
			StartCoroutine( Singleton<ComManager>.Instance.GetFriends() );
			m_Mode++;
			break;
		case 2:
			if( ComManager.IsEnd() )
			{
				//Master変更されていたら、再ダウンロードさせる
				if (ComManager.m_LastError == CommunicationRTD.PROC_CODE.RESTART)
				{
					MMCommons.StartRedownloadMasterDB(this);
					m_Mode = 30000;
				}
				else
				{
					m_Mode++;
				}
			}
			break;
		//再ダウンロード待ち
		case 30000:
			if (!MMCommons.IsRunningPostProcess_GetMasterHashCheck())
				m_Mode = 1;
			break;
		case 3:
			//フレンドの人数
			if( null == ClientData.m_Friends || 0 == ClientData.m_Friends.Count )
			{
				// A missing or empty list hides both the count and its arrow.
				m_FriendNum.text = "0";
				m_FriendNum.enabled = false;
				m_NoticeFriend.enabled = false;
			}
			else
			{
				// Counts below 100 are shown as numbers, and 100 or more is shown as a plus sign.
				if (ClientData.m_Friends.Count < 100)
				{
					m_FriendNum.text = string.Empty + ClientData.m_Friends.Count;
				}
				else
				{
					m_FriendNum.text = "+";
				}
				m_FriendNum.enabled = true;
				m_NoticeFriend.enabled = true;
			}
			//投稿の数
			if( null == ClientData.m_FriendsPost || 0 == ClientData.m_FriendsPost.Count )
			{
				m_PostNum.text = "0";
				m_PostNum.enabled = false;
				m_NoticePost.enabled = false;
			}
			else
			{
				if (ClientData.m_FriendsPost.Count < 100)
				{
					m_PostNum.text = string.Empty + ClientData.m_FriendsPost.Count;
				}
				else
				{
					m_PostNum.text = "+";
				}
				m_PostNum.enabled = true;
				m_NoticePost.enabled = true;
			}
			//投稿の有無
			if( null == ClientData.m_FriendsPost || 0 == ClientData.m_FriendsPost.Count )
			{
				m_PostNew.enabled = false;
			}
			else
			{
				m_PostNew.enabled = true;
			}
			//申請中の数
			if( null == ClientData.m_FriendsApply || 0 == ClientData.m_FriendsApply.Count )
			{
				m_ApplyNum.text = "0";
				m_ApplyNum.enabled = false;
				m_NoticeApply.enabled = false;
			}
			else
			{
				if (ClientData.m_FriendsApply.Count < 100)
				{
					m_ApplyNum.text = string.Empty + ClientData.m_FriendsApply.Count;
				}
				else
				{
					m_ApplyNum.text = "+";
				}
				m_ApplyNum.enabled = true;
				m_NoticeApply.enabled = true;
			}

			m_Mode++;
			break;

		case 4:
			if( UIMenuCtrl.m_CloseMenuCount == 0 )
			{
				Open();
				m_Mode++;
			}
			break;
		case 5:
			if( !openRequest )
			{
				menuActive = true;
				m_Mode = 100;
			}
			break;

		//--- メニュー表示中 ---
		case 100:
			if( isClick )
			{
				// Buttons are told apart by object name, so renaming one in the scene stops its
				// routing.
				if( lastHitObjName == "Button_0_list" )
				{
					//フレンドリスト
					MainMenu.Instance.ChangeMenu( UIMainMenu.MENU_MODE.FRIEND_LIST , false );
				}
				else if( lastHitObjName == "Button_1_post" )
				{
					//投稿
					MainMenu.Instance.ChangeMenu( UIMainMenu.MENU_MODE.FRIEND_POST , false );
				}
				else if( lastHitObjName == "Button_2_apply" )
				{
					//申請
					MainMenu.Instance.ChangeMenu( UIMainMenu.MENU_MODE.FRIEND_APPLY , false );
				}
				else if( lastHitObjName == "Button_3_search" )
				{
					//検索
					MainMenu.Instance.ChangeMenu( UIMainMenu.MENU_MODE.FRIEND_SEARCH , false );
				}
				ResetButton();
			}
			else if( closeRequest )
			{
				Close(true);
			}
			break;
		}
	}
}
