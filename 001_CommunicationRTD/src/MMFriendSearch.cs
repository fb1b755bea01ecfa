/*
 * Drives the friend-search menu as a per-frame state machine keyed on m_Mode: the player types a
 * user code, the server is searched, the result is shown in a panel, and a friend request can be
 * sent from it. Update advances one step per frame after BaseUpdate allows it, and each network
 * step starts a ComManager coroutine and then polls ComManager.IsEnd in the next mode. The social
 * buttons and the review button are click handlers that jump m_Mode into their own branches (300s,
 * 600s). Social-service event callbacks, subscribed in OnEnable, close the shared m_Dialog and set
 * the mode the posting flow resumes from.
 */
using UnityEngine;

public class MMFriendSearch : UIMenuCtrl
{
	/// <summary>
	/// These values equal the numeric case labels 100 to 104 in Update, so a constant and its
	/// literal label name the same state.
	/// </summary>
	const int MODE_SEND_FRIEND_REQ_CONFIRM = 100;
	const int MODE_SEND_FRIEND_REQ_EXECUTE = 101;
	const int MODE_SEND_FRIEND_REQ_COMWAIT = 102;
	const int MODE_SEND_FRIEND_REQ_DIALOG = 103;
	const int MODE_SEND_FRIEND_REQ_ALREADY = 104;

	private bool isClickTwitter = false;
	private bool isClickFaceBook = false;
	private bool isClickReview = false;
	//---------------------------------------------------------------------
	// Data.
	//---------------------------------------------------------------------
	[SerializeField]
	private Dialog		m_WaitDialog = null;
	[SerializeField]
	private Dialog		m_Dialog = null;
	[SerializeField]
	private Dialog		m_ReviewDialog = null;
	public FriendPanel m_FriendPanel = null;

	public CommunicationRTD.FriendData m_FriendData = null;

	[SerializeField]
	private UILabel	m_LabelUserID = null;
	//---------------------------------------------------------------------
	[SerializeField]
	private Dialog		m_InputDialog = null;
	[SerializeField]
	private Dialog		m_ResultDialog = null;
	[SerializeField]
	private UILabel		m_LabelFindID = null;
	[SerializeField]
	private Transform	m_SoicialTrans = null;
	[SerializeField]
	private Transform	m_SoicialBg = null;

	public GameObject m_FaceBookButton = null;
	public GameObject m_TwitterButton = null;
	public UISprite m_SpriteSNS_Bg = null;
	public UILabel m_SNSLabel = null;

	/// <summary>
	/// Mode that state 30000 returns to once the master data has been downloaded again; it is set
	/// to 3 or 101 so the interrupted request is sent again.
	/// </summary>
	int		m_ReturnModeAfterRedownloadMDB = 0;

	/// <summary>
	/// Parsed code, kept from state 2 so state 3 can pass it to the search coroutine on the next
	/// frame.
	/// </summary>
	private uint m_SearchUserCode;

	protected override void Start()
	{
		base.Start();
		if(SystemUtility.is_iPhone5_Display())
		{
			// Shifts the whole menu and stretches the social area on that display type so the
			// layout fits the taller screen.
			SystemUtility.MovePos_Y(this.gameObject.transform, -88.0f);
			SystemUtility.SetPos_Y(m_SoicialTrans, -50.0f);
			SystemUtility.SetScal_Y(m_SoicialBg, 254.0f);
		}
	}

	public override void Reset()
	{
		base.Reset();

		m_MyMode = UIMainMenu.MENU_MODE.FRIEND_SEARCH;
		m_BackMode = UIMainMenu.MENU_MODE.FRIEND_MENU;

		m_TitleKey = "MT_FRIEND_SEARCH";
		m_UnderMessageKey = "MS_FRIEND_SEARCH";
		m_HelpKey = "MH_FRIEND_SEARCH";
		m_WaitDialog = null;
		m_Dialog = null;
		m_FriendData = null;
		m_ReviewDialog = null;

		bool isFaceBookActive = this.IsFaceBookActive();
		bool isTwitterActive = this.IsTwitterActive();

		// When Facebook is inactive the label gets the no-Facebook text. A later inactive Twitter
		// overwrites it, and if both are inactive the label and its background are hidden
		// altogether.
		if(!isFaceBookActive)
		{
			m_FaceBookButton.SetActive(false);
			m_SNSLabel.text = GameText.Get("FRD_MESSAGE_3_NOFB");
		}

		if(!isTwitterActive)
		{
			m_TwitterButton.SetActive(false);
			m_SNSLabel.text = GameText.Get("FRD_MESSAGE_3_NOTW");
		}

		if(!isFaceBookActive && !isTwitterActive)
		{
			m_SNSLabel.enabled = false;
			m_SpriteSNS_Bg.enabled = false;
		}
	}

	/// <summary>
	/// Nothing advances while BaseUpdate returns false. Mode 0 initialises and mode 1 waits until
	/// no other menu is still closing before it opens.
	/// </summary>
	protected void Update()
	{
		if(BaseUpdate()==false)
			return;

		switch(m_Mode)
		{
		case 0:
			{
				Init();
				m_Mode++;
				break;
			}

		case 1:
			{
				if(UIMenuCtrl.m_CloseMenuCount != 0)
					break;

				m_LabelFindID.text = "";
				Open();
				m_Mode++;
				// Clears any leftover button result so an earlier Ok is not read as a new search
				// in state 2.
				m_InputDialog.button = DlgButton.None;

				break;
			}

		case 2:
			{
				if(openRequest==true)
					break;
				
				menuActive = true;

				// An Ok with an empty field does nothing. Entering your own code breaks out and
				// stays in state 2, and since the button was already reset, nothing further
				// happens until the next Ok.
				if(m_InputDialog.button==DlgButton.Ok)
				{
					m_InputDialog.button = DlgButton.None;
					if(m_LabelFindID.text!=null)
					{
						if(m_LabelFindID.text.Length>0)
						{
							uint searchUserCode = Util.ParseUserCode(m_LabelFindID.text);
							if(searchUserCode == ClientData.m_ComPlayerData.user_id){
								break;
							}
							m_SearchUserCode = searchUserCode;
							// The connecting dialog is given a wall and the dialog collider so the
							// menu underneath cannot be touched while the search runs.
							m_WaitDialog = Dialog.OpenConnecting();
							if(m_WaitDialog!=null)
							{
								m_WaitDialog.UseWall = true;
								ResidentManager.SetDialogCollider(true);
							}
							m_Mode++;
						}
					}
				}
				else if(closeRequest)
				{
					WaitClose();
				}
				break;
			}

		case 3:
			{
				StartCoroutine(Singleton<ComManager>.Instance.SearchFriend(m_SearchUserCode));
				m_Mode++;
			}
			break;

		case 4:
			{
				if(ComManager.IsEnd()==true)
				{
					// A RESTART result downloads the master data again and then reruns state 3,
					// which starts the search again with the same m_SearchUserCode.
					if(ComManager.m_LastError == CommunicationRTD.PROC_CODE.RESTART)
					{
						MMCommons.StartRedownloadMasterDB(this);
						m_ReturnModeAfterRedownloadMDB = 3;
						m_Mode = 30000;
					}
					else{
					if(m_WaitDialog!=null)
					{
						m_WaitDialog.Close();
						m_WaitDialog = null;
					}
					// A null search result means no user was found. Otherwise the unit icon is
					// requested first, and state 90 waits for it so the panel can show it.
					if(ClientData.m_SearchedFriend == null)
					{
						m_Dialog = Dialog.Open1B( "DLG_FF_NOF", "BTN_OK", true );
						m_Mode = 200;
					}
					else{
						MasterDataRTD.UnitMaster ubm = ClientData.GetUnitMasterRecord( ClientData.m_SearchedFriend.unit_id );
						if( ubm != null )
							Singleton<IconAssetBundleManager>.Instance.SetRequestUnitIcon(new string[]{ubm.icon_name});
						m_Mode = 90;
					}
					}
				}
			}
			break;

		// Builds a FriendData from the search result with friend_status and invite_flag zeroed and
		// update_date set to now. SetLevelData is called after the bonuses and accessories are
		// copied, and the result is then handed to the panel.
		case 90:
			{
				if(!Singleton<IconAssetBundleManager>.Instance.IsLoading())
				{
					m_ResultDialog.UseWall = true;
					m_ResultDialog.Open();
					m_FriendData = new CommunicationRTD.FriendData();
					m_FriendData.user_id = ClientData.m_SearchedFriend.user_id;
					m_FriendData.friend_status = 0;
					m_FriendData.invite_flag = 0;
					m_FriendData.update_date = System.DateTime.Now;
					m_FriendData.user_name = ClientData.m_SearchedFriend.user_name;
					m_FriendData.rank = ClientData.m_SearchedFriend.rank;
					m_FriendData.last_play_date = ClientData.m_SearchedFriend.last_play_date;
					m_FriendData.unit_id = ClientData.m_SearchedFriend.unit_id;
					m_FriendData.unit_level = ClientData.m_SearchedFriend.unit_level;
					m_FriendData.unit = new MasterDataRTD.UnitData();
					m_FriendData.unit.bonus_life = ClientData.m_SearchedFriend.unit_bonus_life;
					m_FriendData.unit.bonus_attack = ClientData.m_SearchedFriend.unit_bonus_attack;
					m_FriendData.unit.bonus_heal = ClientData.m_SearchedFriend.unit_bonus_heal;
					m_FriendData.equip_acce = ClientData.m_SearchedFriend.equip_acce;
					m_FriendData.unit.SetFriendEquipAcceData(ClientData.m_SearchedFriend.equip_acce);
					m_FriendData.unit.SetLevelData( m_FriendData.unit_id, m_FriendData.unit_level );
					m_FriendPanel.Setup( m_FriendData, false );
					m_Mode = MODE_SEND_FRIEND_REQ_CONFIRM;
				}
			}
			break;

		case 100:
			{
				if(m_ResultDialog.button == DlgButton.Ok)
				{
					// A linear scan of the current friend list. A match shows the already-friends
					// message instead of sending a request.
					bool isAlreadyFriend = false;
					for(int i=0;i<ClientData.m_Friends.Count;i++)
					{
						if(ClientData.m_Friends[i].user_id == m_FriendData.user_id)
						{
							isAlreadyFriend = true;
							break;
						}
					}
					if(isAlreadyFriend == true)
					{
						m_Mode = MODE_SEND_FRIEND_REQ_ALREADY;
					}
					else{
						m_ResultDialog.UseWall = false;
						m_Mode = MODE_SEND_FRIEND_REQ_EXECUTE;
					}
				}
				else if(m_ResultDialog.button == DlgButton.Cancel)
				{
					// Cancel returns to the input state with the last entered code still in the
					// label.
					m_Mode = 2;
				}
			}
			break;

		case 101:
			{
				StartCoroutine(Singleton<ComManager>.Instance.SendFriendRequest( ClientData.m_SearchedFriend.user_id ));
				m_Mode = MODE_SEND_FRIEND_REQ_COMWAIT;
			}
			break;

		// Waits both for the request to finish and for the result dialog animation to stop, so
		// that a new dialog does not open over a dialog that is still moving.
		case 102:
			{
				if(ComManager.IsEnd())
				{
					if(!m_ResultDialog.animation.isPlaying)
					{
						if(ComManager.m_LastError == CommunicationRTD.PROC_CODE.RESTART)
						{
							MMCommons.StartRedownloadMasterDB(this);
							m_ReturnModeAfterRedownloadMDB = MODE_SEND_FRIEND_REQ_EXECUTE;
							m_Mode = 30000;
						}
						else if(ComManager.m_LastError == CommunicationRTD.PROC_CODE.FRIEND_OVER){
							m_Dialog = Dialog.Open1B("DLG_FF_FULL", "BTN_OK", true);
							m_Mode = MODE_SEND_FRIEND_REQ_DIALOG;
						}
						else if(ComManager.m_LastError == CommunicationRTD.PROC_CODE.ALREADY_FRIEND){
							string messageText = string.Format( GameText.Get("DLG_REV_FRIEND"), ClientData.m_SearchedFriend.user_name );
							m_Dialog = Dialog.Open1B_Direct( messageText, "BTN_OK", true );
							m_Mode = 500;
						}
						else if(ComManager.m_LastError == CommunicationRTD.PROC_CODE.NO_USER){
							m_Dialog = Dialog.Open1B("DLG_ERR_NOUSER", "BTN_OK", true);
							m_Mode = 500;
						}
						else{
							m_Dialog = Dialog.Open1B( "DLG_FF_DONE", "BTN_OK", true );
							// On success the searched user is added to the local
							// pending-applications list unless an entry with the same user_id is
							// already there.
							bool isSameApply = false;
							for(int i=0;i<ClientData.m_FriendsApply.Count;i++)
							{
								if(ClientData.m_FriendsApply[i].user_id == m_FriendData.user_id)
								{
									isSameApply = true;
									break;
								}
							}
							if(isSameApply == false){
								ClientData.m_FriendsApply.Add(m_FriendData);
							}
							m_Mode = MODE_SEND_FRIEND_REQ_DIALOG;
						}
					}
				}
			}
			break;

		case 103:
			{
				if(m_Dialog.button != DlgButton.None)
				{
					m_Mode = 2;
				}
			}
			break;

		case 104:
			{
				if(!m_ResultDialog.animation.isPlaying)
				{
					m_ResultDialog.UseWall = false;
					string messageText = string.Format( GameText.Get("DLG_FF_ALREADY"), m_FriendData.user_name );
					m_Dialog = Dialog.Open1B_Direct( messageText, "BTN_OK", true );
					m_Mode = 500;
				}
			}
			break;
		case 600:
			{
				if(ComManager.IsEnd() == true)
				{
					// If the review gift request fails, an error is shown and the review page is
					// not opened.
					CommunicationRTD.PROC_CODE jsonError = ComManager.GetReturnCode();
					if(jsonError != CommunicationRTD.PROC_CODE.OK)
					{
						m_Dialog = Dialog.Open1B("DLG_ERR_OK_ONLY", "BTN_OK", true);
						m_Mode = 500;
						break;
					}
					ClientData.m_PresentDataTime = System.DateTime.MinValue;
					GoReviewPage();
					m_Mode = 601;
				}
			}
			break;
			
		// Idle while the review page is open in another app; OnApplicationPause moves this state
		// on to 602.
		case 601:
			break;
		case 602:
			{
				m_ReviewDialog = Dialog.Open1B("REVIEW_AFTER", "BTN_OK", true);
				m_Mode++;
			}
			break;
		case 603:
			{
				// Pressing Ok marks the review bonus as received. This step is reached only after
				// the gift request in 600 has succeeded.
				if(m_ReviewDialog)
				{
					if(m_ReviewDialog.button == DlgButton.Ok)
					{
						m_ReviewDialog = null;
						m_Mode = 2;
						ClientData.m_PlayerLogin.review_bonus = true;
					}
				}
				else
				{
					m_Mode = 2;
				}
			}
			break;

		// The 310 to 312 and 320 to 322 chains wait for the connecting dialog to finish closing,
		// show the post result, close that dialog on Ok, and then wait for it to close before
		// returning to input.
		case 310:
			{
				if(m_Dialog.dmode == Dialog.DMODE.CLOSE)
				{
					m_Dialog = Dialog.Open1B( "MSG_POST_SUCCESS", "BTN_OK", true );
					m_Mode++;
				}
			}
			break;
			
		case 311:
			{
				if (m_Dialog.button == DlgButton.Ok)
				{
					m_Dialog.Close();
					m_Mode++;
				}
			}
			break;
			
		case 312:
			{
				if(m_Dialog.dmode == Dialog.DMODE.CLOSE)
				{
					m_Mode = 2;
				}
			}
			break;
			
		case 320:
			{
				if(m_Dialog.dmode == Dialog.DMODE.CLOSE)
				{
					m_Dialog = Dialog.Open1B( "MSG_POST_FAILED", "BTN_OK", true );
					m_Mode++;
				}
			}
			break;
			
		case 321:
			{
				if (m_Dialog.button == DlgButton.Ok)
				{
					m_Dialog.Close();
					m_Mode++;
				}
			}
			break;
			
		case 322:
			{
				if(m_Dialog.dmode == Dialog.DMODE.CLOSE)
				{
					m_Mode = 2;
				}
			}
			break;

		case 500:
			{
				if(m_Dialog.button == DlgButton.Ok)
				{
					m_Mode = 2;
				}
			}
			break;
		case 200:
			{
				if(m_Dialog.button != DlgButton.None){
					m_Mode = 2;
				}
			}
			break;
		// Idle while a social post is in flight; PostMessageSuccess and PostMessageFailed move the
		// machine to 310 or 320.
		case 300:
		{
		}
			break;

		// Polls the master-data check started by StartRedownloadMasterDB and resumes at the mode
		// saved before the download.
		case 30000:
			{
				if(MMCommons.IsRunningPostProcess_GetMasterHashCheck() == false)
				{
					m_Mode = m_ReturnModeAfterRedownloadMDB;
				}
			}
			break;

		default:
			break;
		}
	}

	void	Init()
	{
		m_ResultDialog.gameObject.SetActive(false);
		m_LabelUserID.text = Util.GetUserCodeString( ClientData.m_ComPlayerData.user_id );
	}

	void OnClickTwitter()
	{
		Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
		if(Singleton<SocialManager>.Instance.IsLoggedIn_Twitter())
		{
			// The message is the localized template filled with the player's comma-formatted user
			// ID, and the app address is appended. The connecting dialog stays open until a post
			// callback closes it.
			string wording = string.Format( GameText.Get("TWITTER_MESSAGE"), Util.GetCommnaFormatString(ClientData.m_ComPlayerData.user_id) );
			wording += Singleton<ResidentManager>.Instance.GetAppAddress();
			Singleton<SocialManager>.Instance.PostMsg_Twitter(wording);
			m_Dialog = Dialog.OpenConnecting();
			m_Mode = 300;
		}
		else {
			// When not logged in, this starts a login and returns to input. The login callbacks
			// only act when m_Dialog is non-null.
			Singleton<SocialManager>.Instance.Login_Twitter();
			m_Mode = 2;
		}
	}

	void OnClickFaceBook()
	{
		Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
		if(Singleton<SocialManager>.Instance.IsLoggedIn_Facebook())
		{
			string wording = string.Format( GameText.Get("FACEBOOK_MESSAGE"), Util.GetCommnaFormatString(ClientData.m_ComPlayerData.user_id) );
			Singleton<SocialManager>.Instance.PostMsg_Facebook(wording);
			m_Dialog = Dialog.OpenConnecting();
			m_Mode = 300;
		}
		else {
			Singleton<SocialManager>.Instance.Login_Facebook();
			m_Mode = 2;
		}
	}

	void OnClickReview()
	{
		Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
		// If the bonus has already been received, this only opens the page. Otherwise the gift
		// request is sent first, and state 600 opens the page after it succeeds.
		if(ClientData.m_PlayerLogin.review_bonus == true)
		{
			GoReviewPage();
		}
		else
		{
			StartCoroutine(Singleton<ComManager>.Instance.PostReviewPresent());
			m_Mode = 600;
		}
	}

	void GoReviewPage()
	{
		Application.OpenURL(Singleton<ResidentManager>.Instance.GetReviewAddress());
	}

	/// <summary>
	/// Each service's events are routed to handlers that are overloaded per signature, so Twitter
	/// and Facebook share one set of method names.
	/// </summary>
	void OnEnable()
	{
		// Twitter
		Prime31.TwitterManager.loginSucceededEvent += LoginSuccess;
		Prime31.TwitterManager.loginFailedEvent += LoginFailed;
		Prime31.TwitterManager.requestDidFinishEvent += PostMessageSuccess;
		Prime31.TwitterManager.requestDidFailEvent += PostMessageFailed;

		// Facebook
		Prime31.FacebookManager.sessionOpenedEvent += LoginSuccess;
		Prime31.FacebookManager.loginFailedEvent += LoginFailed;
		Prime31.FacebookManager.dialogCompletedWithUrlEvent += PostMessageSuccess;
		Prime31.FacebookManager.dialogFailedEvent += PostMessageFailed;
	}

	/// <summary>
	/// Every callback below does nothing unless m_Dialog is set, so an event that arrives with no
	/// dialog open leaves the mode unchanged.
	/// </summary>
	void LoginSuccess()
	{
		if (m_Dialog != null)
		{
			m_Dialog.Close();
			m_Mode = 2;
		}
	}

	void LoginSuccess(string username)
	{
		if (m_Dialog != null)
		{
			m_Dialog.Close();
			m_Mode = 2;
		}
	}

	void LoginFailed(string error)
	{
		if (m_Dialog != null)
		{
			m_Dialog.Close();
			m_Mode = 2;
		}
	}

	void LoginFailed(Prime31.P31Error error)
	{
		if (m_Dialog != null)
		{
			m_Dialog.Close();
			m_Mode = 2;
		}
	}

	/// <summary>
	/// A successful post moves to 310, which shows the success message once the closed dialog
	/// reports CLOSE.
	/// </summary>
	void PostMessageSuccess(bool res)
	{
		if (m_Dialog != null)
		{
			m_Dialog.Close();
			m_Mode = 310;
		}
	}

	void PostMessageSuccess(object response)
	{
		Prime31.Utils.logObject(response);

		if (m_Dialog != null)
		{
			m_Dialog.Close();
			m_Mode = 310;
		}
	}

	void PostMessageFailed(string error)
	{
		if (m_Dialog != null)
		{
			m_Dialog.Close();
			m_Mode = 320;
		}
	}

	void PostMessageFailed(Prime31.P31Error error)
	{
		if (m_Dialog != null)
		{
			m_Dialog.Close();
			m_Mode = 320;
		}
	}

	/// <summary>
	/// Leaving the app for the review page triggers this callback while in state 601, which moves
	/// the machine on to the after-review dialog.
	/// </summary>
	void OnApplicationPause()
	{
		if (m_Mode == 601)
		{
			m_Mode++;
		}
	}

	private bool IsTwitterActive()
	{
		bool isActive = true;
		isActive = false;
		return isActive;
	}

	private bool IsFaceBookActive()
	{
		bool isActive = true;
		return isActive;
	}
}
