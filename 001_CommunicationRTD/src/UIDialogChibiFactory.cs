/*
 * Lets the player pick a recipe from ClientData.m_SpiritsAddMaster and make a chibi with it. Open
 * resets the choice, and SetupRecipe refreshes the nuts icon, both counts and the button after
 * each switch. Create only stores the recipe id and starts closing; Hide sends the add request
 * after the close animation has ended. While m_CreateID is set, all four buttons are ignored.
 */
using UnityEngine;

/// <summary>
/// ちみシロ工房。実を使って新しいちびしろを作る。作り方(スピリッツ追加マスタ)を切り替えて選び、
/// 実が足りて木に空きがあれば「作る」で閉じた後に追加を送る。
/// </summary>
public class UIDialogChibiFactory : UIDialogBase
{
	[SerializeField]
	private UISprite m_NutsIcon;			// 使う実(実の色で塗る)
	[SerializeField]
	private UILabel m_NutsNum;				// 持っている数 / 使う数
	[SerializeField]
	private UILabel m_ChibiNum;				// 暮らしている数 / 暮らせる数
	[SerializeField]
	private UISprite m_CreateBtn;			// 作るボタン
	[SerializeField]
	private BoxCollider m_CreateBtnCollider;
	[SerializeField]
	private Color m_DontCreateBtnColor;		// 作れないときのボタンの色

	private int m_Index;					// 選んでいる作り方
	private uint m_CreateID;				// 作るが選ばれた作り方(0なら無し)

	protected override void Open()
	{
		m_Index = 0;
		m_CreateID = 0;
		SetupRecipe();
	}

	/// <summary>
	/// 閉じた後に、作るが選ばれていれば追加を送る
	/// </summary>
	protected override void Hide()
	{
		// Cleared at once, so one press of Create sends one request.
		if (0 != m_CreateID)
		{
			SceneYorishiroTree.RequestAddSpirits(m_CreateID);
			m_CreateID = 0;
		}
	}

	public void OnButton_Next()
	{
		ChangeRecipe(1);
	}

	public void OnButton_Prev()
	{
		ChangeRecipe(-1);
	}

	public void OnButton_Create()
	{
		// Taps during the open or close animation, or after Create was chosen, are dropped, so a
		// double tap cannot store a second recipe.
		if (IsStatus() != eDialogState.SHOW || 0 != m_CreateID)
		{
			return;
		}
		MasterDataRTD.SpiritsAddMaster recipe = GetRecipe();
		// CanCreate is checked again at the press, not only through the button's collider.
		if (!CanCreate(recipe))
		{
			return;
		}
		SoundManager.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
		m_CreateID = recipe.id;
		CloseRequest();
	}

	public void OnButton_Close()
	{
		if (IsStatus() != eDialogState.SHOW || 0 != m_CreateID)
		{
			return;
		}
		SoundManager.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
		CloseRequest();
	}

	private void ChangeRecipe(int step)
	{
		if (IsStatus() != eDialogState.SHOW || 0 != m_CreateID)
		{
			return;
		}
		int count = (null == ClientData.m_SpiritsAddMaster) ? 0 : ClientData.m_SpiritsAddMaster.Length;
		// With one recipe or none there is nothing to switch to, so no sound plays.
		if (count <= 1)
		{
			return;
		}
		SoundManager.Instance.PlaySE(SoundManager.SEID.SEIDPanelSelect);
		// Adding count keeps the value non-negative before the modulo. With 3 recipes, index 0 and
		// step -1 give (0 - 1 + 3) % 3 = 2, the last one; index 2 and step 1 give 0.
		m_Index = (m_Index + step + count) % count;
		SetupRecipe();
	}

	private MasterDataRTD.SpiritsAddMaster GetRecipe()
	{
		// Null when the master is missing or holds fewer records than the index; callers then show
		// empty counts and a disabled button.
		if (null == ClientData.m_SpiritsAddMaster || m_Index < 0 || ClientData.m_SpiritsAddMaster.Length <= m_Index)
		{
			return null;
		}
		return ClientData.m_SpiritsAddMaster[m_Index];
	}

	/// <summary>
	/// 実が足りて、木に空きがあれば作れる
	/// </summary>
	private bool CanCreate(MasterDataRTD.SpiritsAddMaster recipe)
	{
		if (null == recipe)
		{
			return false;
		}
		YorishiroTreeData data = YorishiroTreeData.GetInstance();
		// Example: a recipe needing 5 nuts fails here when 4 are held, even if the tree has room.
		if (null == data || data.GetHaveFruit(recipe.nuts_id) < recipe.nuts_num)
		{
			return false;
		}
		return (ChibishiroManager.GetCreateChibiNum() < ChibishiroManager.GetCreateChibiMax());
	}

	private void SetupRecipe()
	{
		MasterDataRTD.SpiritsAddMaster recipe = GetRecipe();
		YorishiroTreeData data = YorishiroTreeData.GetInstance();

		if (null != m_NutsIcon)
		{
			// The icon hides when there is no recipe or no nuts record for its nuts_id.
			MasterDataRTD.SpiritsNutsMaster nuts = (null == recipe) ? null : ClientData.GetSpiritsNutsMasterRecord(recipe.nuts_id);
			m_NutsIcon.gameObject.SetActive(null != nuts);
			if (null != nuts)
			{
				// The nuts colours are 0 to 255 and Unity colours 0 to 1, so 255 gives 1.0 and 128
				// about 0.5.
				m_NutsIcon.color = new Color(nuts.nuts_r / 255f, nuts.nuts_g / 255f, nuts.nuts_b / 255f, 1f);
			}
		}
		if (null != m_NutsNum)
		{
			// Shown as held/needed, such as "4/5"; with no recipe it reads "0/0".
			int have = (null == recipe || null == data) ? 0 : data.GetHaveFruit(recipe.nuts_id);
			uint need = (null == recipe) ? 0 : recipe.nuts_num;
			m_NutsNum.text = string.Format("{0}/{1}", have, need);
		}
		if (null != m_ChibiNum)
		{
			m_ChibiNum.text = string.Format("{0}/{1}", ChibishiroManager.GetCreateChibiNum(), ChibishiroManager.GetCreateChibiMax());
		}

		// The colour and the collider both follow CanCreate, so a button that cannot create also
		// takes no touches.
		bool enable = CanCreate(recipe);
		if (null != m_CreateBtn)
		{
			m_CreateBtn.color = enable ? Color.white : m_DontCreateBtnColor;
		}
		if (null != m_CreateBtnCollider)
		{
			m_CreateBtnCollider.enabled = enable;
		}
	}
}
