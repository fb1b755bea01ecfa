/*
 * Holds one banner of the event area list: the quest that selected it, its area master, the NGUI
 * widgets copied from a UIAreaBanner, per-area quest counters and a private background material.
 * The list owner first binds a banner with SetupTransformOnly and SetupBgMaterial, then calls
 * Setup, which works out m_NewClear and runs SetupPanel to copy the banner's widgets and fill its
 * labels. The quest counters are zeroed by ResetQuestCount and raised by CountQuestNewClear.
 * UpdateStatus reads those counters to pick the status sprite, so its result is only correct once
 * counting is finished. Release drops all references and destroys the material this instance
 * cloned.
 */
using UnityEngine;
using System;

namespace AreaMenu {
	[Serializable]
	public class Area
	{
		/// <summary>
		/// The widget's texture is cleared before the cloned material is destroyed. The material is
		/// the only object here made with Instantiate, so it is the only one destroyed; the rest
		/// are just dereferenced.
		/// </summary>
		public void Release()
		{
			m_QuestMaster = null;
			m_Transform = null;

			m_AreaIcon = null;
			m_AreaStatus = null;
			m_BonusIcon = null;
			m_Button = null;
			m_LabelAreaName = null;
			m_LabelTimeLimit = null;

			RemoveTexture();
			if (m_BgMaterial != null)
			{
				GameObject.Destroy(m_BgMaterial);
			}
			m_BgTexture = null;
			m_BgMaterial = null;
			m_QuestAreaMaster = null;
			m_AreaBanner = null;
		}

		/// <summary>
		/// Call this before a new round of CountQuestNewClear calls, or the totals from an earlier
		/// list build carry over into the new one.
		/// </summary>
		public void ResetQuestCount()
		{
			m_OpenQuestNum = 0;
			m_OpenNewQuestNum = 0;
			m_OpenClearQuestNum = 0;
		}

		/// <summary>
		/// Every call adds one opened quest. NEW and CLEAR also add to their own counter, while
		/// NORMAL adds only to the total. Example: statuses NEW, CLEAR and NORMAL give 3 open, 1
		/// new and 1 clear.
		/// </summary>
		public void CountQuestNewClear( Area_STATUS stat )
		{
			++m_OpenQuestNum;
			
			if( stat == Area_STATUS.NEW ){
				++m_OpenNewQuestNum;
			}else if( stat == Area_STATUS.CLEAR ){
				//未クリアクエストがあれば取得時にエリア通知画面が表示されてしまうので、
				//未クリアクエストがあるエリアに'CLEARED'の絵を出さないように変更
				++m_OpenClearQuestNum;
			}
		}
		
		/// <summary>
		/// CLEAR is checked first, so a quest whose clear flag and new flag are both set reports
		/// CLEAR.
		/// </summary>
		public static Area_STATUS GetAreaStat( int flagNo ){
			bool isNew = ClientData.GetQuestNewFlag( flagNo );
			bool isCle = ClientData.GetQuestClearFlag( flagNo );
			
			if( isCle ) return Area_STATUS.CLEAR;
			if( isNew ) return Area_STATUS.NEW;
			return Area_STATUS.NORMAL;
		}

		//リスト項目初期化
		public void Setup( MasterDataRTD.QuestMaster QuestMaster, string RemainTimeLabel, string AttributeLabel )
		{
			m_QuestMaster = QuestMaster;
			
			// The area master is looked up by the quest's parent area id and may be null.
			// SetupPanel and UpdateStatus check it for null before use.
			m_QuestAreaMaster = ClientData.GetQuestAreaMaster(QuestMaster.parent_area_id);
			
			if (QuestMaster != null)
			{
				//Area_STATUS.NEW->CLEARの表示の差別化
				//UpdateStatusでFUKIDASIにすると扱いがややこしいのでここでフラグ管理に変更
				this.m_NewClear = GetAreaStat( QuestMaster.flag_no );
				
				//追加判定 catapult結合判断
				if( 0 != QuestMaster.open_sp_event_id &&
					0 <  QuestMaster.open_sp_event_point &&
					this.m_NewClear != Area_STATUS.CLEAR ){ //クリア済みなら終わり
					bool isFlag = false;
					
					// Only the first point entry whose event id matches decides. A missing entry,
					// or too few points, downgrades the status to NORMAL. Example: the quest needs
					// 100 points and the matching entry holds 80, so the status becomes NORMAL.
					int spec_cnt = ClientData.m_PlayerLogin.sp_event_point_list.Count;
					for( int i = 0; i < spec_cnt; ++i ){
						//必要な検索条件
						CommunicationRTD.SpEventPointList w_list
							= ClientData.m_PlayerLogin.sp_event_point_list[i];
						if( w_list.sp_event_id == QuestMaster.open_sp_event_id ){
							if( w_list.point >= QuestMaster.open_sp_event_point ){
								isFlag = true;
							}
							break; //条件あってれば見つけたら終わり
						}
					}
					//ポイントが足りなかったら通常に
					if( false == isFlag ){
						this.m_NewClear = Area_STATUS.NORMAL;
					}
				}
				//catapult判定ここまで

				m_RemainTimeLabel = RemainTimeLabel;
				m_AttributeLabel = AttributeLabel;
				
				// SetupPanel reads m_AreaBanner and the two labels stored just above, so
				// SetupTransformOnly must have run before Setup.
				SetupPanel();
			}
		}
		
		/// <summary>
		/// Binds the banner and clears both masters, leaving an empty slot that Setup fills later.
		/// </summary>
		public void SetupTransformOnly( UIAreaBanner banner )
		{
			Transform transform = banner.transform;
			m_AreaBanner = banner;
			
			m_QuestMaster = null;
			m_QuestAreaMaster = null;
			
			m_Transform = transform;
		}
		
		/// <summary>
		/// Each widget is toggled only if it is bound. The final SetActiveRecursively on the root
		/// also switches the children that were toggled individually above.
		/// </summary>
		public void SetActive( bool sw ){
			if (this.m_AreaIcon != null)
			{
				this.m_AreaIcon.enabled = sw;
			}

			if (this.m_AreaStatus != null)
			{
				this.m_AreaStatus.enabled = sw;
			}

			if (this.m_BonusIcon != null)
			{
				this.m_BonusIcon.gameObject.SetActive(sw);
			}

			if (this.m_Button != null)
			{
				this.m_Button.enabled = sw;
			}

			if (this.m_LabelAreaName != null)
			{
				this.m_LabelAreaName.enabled = sw;
			}

			if (this.m_LabelTimeLimit != null)
			{
				this.m_LabelTimeLimit.gameObject.SetActive(sw);
			}
			
			if (this.m_Transform != null)
			{
				this.m_Transform.gameObject.SetActiveRecursively(sw);
			}
		}

		public void SetupPanel()
		{
			m_AreaStatus = m_AreaBanner.m_AreaStatus;

			m_BonusIcon = m_AreaBanner.m_BonusIcon;
			// UpdateStatus must come after m_AreaStatus is assigned, because it writes to that
			// sprite.
			UpdateStatus();

			// サーバ取得マスタ存在チェック
			if (m_QuestAreaMaster != null)
			{
				// エリア表示順
				// 上に配置される順  大 小 
				this.m_DisplayOrder = m_QuestAreaMaster.display_order;
			}

			m_LabelAreaName = m_AreaBanner.m_LabelAreaName;
			
			// The area name is resolved from m_QuestMaster, so this needs Setup to have stored a
			// quest first.
			m_LabelAreaName.text = ClientData.GetQuestAreaName( m_QuestMaster.parent_area_id );

			m_LabelTimeLimit = m_AreaBanner.m_LabelLimit;
			m_LabelTimeLimit.text = m_RemainTimeLabel;
		}

		public void SetupBgMaterial(Material baseMat)
		{
			if (m_BgMaterial != null)
			{
				GameObject.Destroy(m_BgMaterial);
			}
			
			// Each area gets its own copy of the base material, so setting its main texture later
			// does not change the shared base or other banners. Any earlier copy is destroyed just
			// above.
			m_BgMaterial = UnityEngine.Object.Instantiate(baseMat) as Material;

			if (m_Transform != null)
			{
				// The first UITexture under the banner, inactive ones included, becomes the
				// background target. If none is found, m_BgTexture keeps its previous value.
				UITexture[] textures = m_Transform.gameObject.GetComponentsInChildren<UITexture>(true);
				if (textures != null && textures.Length > 0)
				{
					m_BgTexture = textures[0];
				}
			}
			
			if (m_BgTexture != null)
			{
				m_BgTexture.material = m_BgMaterial;
				m_BgTexture.mainTexture = m_BgMaterial.mainTexture;
			}
		}
		
		public void SetupBgTexture(Texture2D tex)
		{
			// A null texture leaves the current background as it is.
			if (tex == null)
			{
				return;
			}
			
			if (m_BgTexture != null)
			{
				if (m_BgMaterial != null)
				{
					m_BgMaterial.name = tex.name;
					m_BgMaterial.mainTexture = tex;
					m_BgTexture.mainTexture = m_BgMaterial.mainTexture;
				}
				
				// Turning the widget off and on again makes Unity call its OnDisable and OnEnable
				// after the texture swap.
				m_BgTexture.enabled = false;
				m_BgTexture.enabled = true;
				
				// サイズがおかしくなるのでテクセルが一段分はみ出ない用に調整
				float u = 0.5f / tex.width;
				float v = 0.5f / tex.height;
				// Example: a 256x128 texture gives u = 0.5/256 ≈ 0.00195 and v = 0.5/128 ≈ 0.0039.
				// The rect therefore starts half a texel in and is one texel narrower and one
				// texel shorter.
				Rect rect = new Rect(u, v, 1.0f - u * 2.0f, 1.0f - v * 2.0f);
				
				m_BgTexture.uvRect = rect;
			}
		}

		public void RemoveTexture()
		{
			if (m_BgTexture != null)
			{
				// Only the widget's reference is cleared. The material keeps its texture until
				// SetupBgTexture replaces it or Release destroys the material.
				m_BgTexture.mainTexture = null;
			}
		}

		//エリアクリアにおいて
		//＞リトライ有りの場合：新規クリアと判断（ファンファーレなど再生）し、NEWマークが付く
		//＞リトライなしの場合：進捗ボタンタップで新規クリアと判断し、NEWマークが付く
		public void UpdateStatus()
		{             
			// Without a banner there is no tween to reach, so the status is left unchanged.
			if (m_AreaBanner == null)
			{
				return;
			}

			var areaStatus		= m_AreaStatus;
			var areaStatusTween = m_AreaBanner.m_AreaStatusTweenScale;

			// 報酬数を見て案内マークを表示するか判定
			bool isNextReward = false;
			if (m_QuestAreaMaster != null)
			{
				// A next-reward marker needs at least one challenge clear in the area and a next
				// reward master for that count.
				int chCnt = ClientData.GetAreaChallengeClearNumber((int)m_QuestAreaMaster.id);
				if (chCnt > 0 && ClientData.GetNextAreaRewardMaster(chCnt, (int)m_QuestAreaMaster.id) != null)
				{
					isNextReward = true;
				}
			}

			// NEWクリアフラグ
			bool isFlagNewClear = false;
			// The area's new flag only counts while no opened quest in the area is counted as
			// cleared.
			if (m_OpenClearQuestNum <= 0 && m_QuestAreaMaster != null && ClientData.GetQuestAreaNewFlag(m_QuestAreaMaster.flag_no))
			{
				isFlagNewClear = true;
			}

			// The first matching branch decides, in this order: pending reward without new-clear,
			// area clear plus challenge complete, all opened quests cleared, no new quests
			// (hidden), new-clear (the only branch that starts the scale tween), then any new
			// quest. Example: 3 open and 3 cleared, with no reward and the area not complete,
			// gives menu_clear.
			if (isNextReward && !isFlagNewClear)
			{
				areaStatus.enabled = true;
				areaStatus.spriteName = "fukidashi";
				areaStatus.MakePixelPerfect();
				areaStatusTween.enabled = false;
			}
			else if (ClientData.GetAreaClearComplete(m_QuestMaster.parent_area_id, true) && ClientData.GetAreaChallengeComplete(m_QuestMaster.parent_area_id, true))
			{
				areaStatus.enabled = true;
				areaStatus.spriteName = "menu_complete";
				areaStatus.MakePixelPerfect();
				areaStatusTween.enabled = false;
			}
			else if (m_OpenQuestNum == m_OpenClearQuestNum)
			{
				areaStatus.enabled = true;
				areaStatus.spriteName = "menu_clear";
				areaStatus.MakePixelPerfect();
				areaStatusTween.enabled = false;
			}
			else if (m_OpenNewQuestNum <= 0)
			{
				areaStatus.enabled = false;
			}
			else if (isFlagNewClear)
			{
				areaStatus.enabled = true;
				areaStatus.spriteName = "menu_new";
				areaStatus.MakePixelPerfect();
				areaStatusTween.enabled = true;
			}
			else if (m_OpenNewQuestNum > 0)
			{
				areaStatus.enabled = true;
				areaStatus.spriteName = "fukidashi";
				areaStatus.MakePixelPerfect();
				areaStatusTween.enabled = false;
			}
			else
			{
				areaStatus.enabled = false;
			}
		}
		
		/// <summary>
		/// Values 1, 2 and 3 each select their own bonus sprite and show the icon. Any other value,
		/// including 0, hides it.
		/// </summary>
		public void UpdateBonus(int bonusAttr)
		{
			if (this.m_BonusIcon == null)
			{
				return;
			}
			
			switch (bonusAttr)
			{
			case 1:
				this.m_BonusIcon.spriteName = "Bonus_sta";
				this.m_BonusIcon.gameObject.SetActive(true);
				this.m_BonusIcon.enabled = true;
				break;
			case 2:
				this.m_BonusIcon.spriteName = "Bonus_mon";
				this.m_BonusIcon.gameObject.SetActive(true);
				this.m_BonusIcon.enabled = true;
				break;
			case 3:
				this.m_BonusIcon.spriteName = "Bonus_exp";
				this.m_BonusIcon.gameObject.SetActive(true);
				this.m_BonusIcon.enabled = true;
				break;
			default:
				this.m_BonusIcon.gameObject.SetActive(false);
				this.m_BonusIcon.enabled = false;
				break;
			}
		}

		//=============================

		//パネル情報
		public UIAreaBanner		m_AreaBanner		= null;
		public Area_STATUS 		m_NewClear			= 0;
		public MasterDataRTD.QuestMaster	m_QuestMaster		= null;
		public Transform		m_Transform			= null;

		public UISprite			m_AreaIcon			= null;
		public UISprite			m_AreaStatus		= null;
		public UISprite			m_BonusIcon			= null;
		public UIButtonMessage	m_Button			= null;
		public UILabel			m_LabelAreaName		= null;
		public UILabel			m_LabelTimeLimit	= null;

		public string			m_RemainTimeLabel	= null;
		public string			m_AttributeLabel	= null;
		/// <summary>
		/// Taken from the area master in SetupPanel. Without a master it keeps its earlier value,
		/// which is 0 for a new instance. It is the first sort key in MMAreaEvent.
		/// </summary>
		public int				m_DisplayOrder		= 0;
		private UITexture		m_BgTexture			= null;
		/// <summary>
		/// Owned by this instance: created in SetupBgMaterial, and destroyed there or in Release.
		/// </summary>
		private Material		m_BgMaterial		= null;

		public MasterDataRTD.QuestAreaMaster m_QuestAreaMaster = null;

		//その他
		public int m_OpenQuestNum = 0;			// オープン済みクエスト数
		public int m_OpenNewQuestNum = 0;		// オープン済み新規（NEW）クエスト数
		public int m_OpenClearQuestNum = 0;		// オープン済みクリア（CLEAR）クエスト数
	}
}
