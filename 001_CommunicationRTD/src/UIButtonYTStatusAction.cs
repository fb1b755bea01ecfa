/*
 * Command button on the status screen, built by SetUpButton from a ChibiAI. It stores the action
 * for its category, shows its name and colors and enables the button by whether the chibishiro can
 * act now; GetAction then returns that action ID.
 */
using UnityEngine;

/// <summary>
/// ステータス画面の命令ボタン。受け持つコマンドの種類で、ちびしろが今できる行動を出す。
/// 寝ている・命が尽きた・ほかの命令を実行中のときは押せない。
/// </summary>
public class UIButtonYTStatusAction : MonoBehaviour
{
	[SerializeField]
	private ChibishiroDefines.eCommandCategory m_Category;	// コマンドの種類
	[SerializeField]
	private UILabel m_Label;					// 行動名
	[SerializeField]
	private UISprite m_Back;					// ボタン
	[SerializeField]
	private BoxCollider m_Collider;
	[SerializeField]
	private Color m_EnableColor = Color.white;	// 押せるときの色
	[SerializeField]
	private Color m_DisableColor = Color.gray;	// 押せないときの色

	/// <summary>
	/// Zero means no action for this category; the label is then empty and the button disabled.
	/// </summary>
	private uint m_ActionID;					// 押したときの行動ID

	/// <summary>
	/// ちびしろに合わせてボタンを作る
	/// </summary>
	public void SetUpButton(ChibiAI ai)
	{
		m_ActionID = 0;
		bool enable = false;

		if (null != ai)
		{
			m_ActionID = ai.GetExecutableAction(m_Category);

			MasterDataRTD.Spirits param = ai.GetParamClone();
			bool alive = (null != param && 0 < param.life_time);
			uint current = ai.GetInstructAction();
			// Example: with instructed action 3, the button for action 3 stays pressable and the
			// button for action 5 is disabled; with no instructed action (0) any available action
			// is.
			enable = (0 != m_ActionID && alive && !ai.IsSleeping() && !ai.IsGrave() && (0 == current || current == m_ActionID));
		}

		if (null != m_Label)
		{
			MasterDataRTD.SpiritsActionMaster master = ClientData.GetSpiritsActionMasterRecord(m_ActionID);
			m_Label.text = (null != master) ? master.action_name : "";
		}
		if (null != m_Back)
		{
			m_Back.color = enable ? m_EnableColor : m_DisableColor;
		}
		if (null != m_Collider)
		{
			// Turning off the collider is what keeps a disabled button from being pressed.
			m_Collider.enabled = enable;
		}
	}

	/// <summary>
	/// 押したときの行動ID
	/// </summary>
	public uint GetAction()
	{
		// Returned even while the button is disabled.
		return m_ActionID;
	}
}
