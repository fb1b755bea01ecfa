using UnityEngine;

/// <summary>
/// Shows one present a cleared quest gave (present type 1 money, 2 friend points, 3 and 5 stones,
/// 4 a unit). The result screen opens it, waits for IsClosed after the player's OK, and hides it.
/// </summary>
public class DialogQuestClearReward : MonoBehaviour
{
	private enum E_STATE
	{
		CLOSED,
		OPEN,
		STAY,
		CLOSE,
	}

	private const string ANIM_OPEN_NAME = "dialog_open";
	private const string ANIM_CLOSE_NAME = "dialog_close";

	public UILabel m_LabelMessage;
	public UISprite m_UnitIcon;

	private E_STATE m_State = E_STATE.CLOSED;

	private void Update()
	{
		Animation anim = gameObject.animation;
		bool playing = (anim != null && anim.isPlaying);
		if (m_State == E_STATE.OPEN && !playing)
		{
			m_State = E_STATE.STAY;
		}
		else if (m_State == E_STATE.CLOSE && !playing)
		{
			m_State = E_STATE.CLOSED;
		}
	}

	public void Open(int presentType, int param0, int param1)
	{
		gameObject.SetActiveRecursively(true);
		ResidentManager.SetDialogCollider(true);
		string key;
		switch (presentType)
		{
		case 1:
			key = "DLG_PRESENT_UN1";
			break;
		case 2:
			key = "DLG_PRESENT_UN3";
			break;
		case 4:
			key = "DLG_PRESENT_UN4";
			break;
		default:
			key = "DLG_PRESENT_UN2";
			break;
		}
		if (m_LabelMessage != null)
		{
			m_LabelMessage.text = string.Format(GameText.Get(key), param0);
		}
		// A unit present (unit id in param0, level in param1) also shows the unit's icon.
		if (m_UnitIcon != null)
		{
			MasterDataRTD.UnitMaster unitMaster = (presentType == 4) ? ClientData.GetUnitMasterRecord(param0) : null;
			m_UnitIcon.enabled = (unitMaster != null);
			if (unitMaster != null)
			{
				Singleton<UnitIconManager>.Instance.SetUpUnitIconSprite(m_UnitIcon, unitMaster.GetIconSpriteName());
			}
		}
		PlayAnimation(ANIM_OPEN_NAME);
		m_State = E_STATE.OPEN;
	}

	public void ClickOK()
	{
		if (m_State != E_STATE.STAY)
		{
			return;
		}
		Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
		PlayAnimation(ANIM_CLOSE_NAME);
		m_State = E_STATE.CLOSE;
	}

	public bool IsClosed()
	{
		return m_State == E_STATE.CLOSED;
	}

	private void PlayAnimation(string clipName)
	{
		Animation anim = gameObject.animation;
		if (anim == null)
		{
			return;
		}
		anim.Stop();
		if (anim.GetClip(clipName) != null)
		{
			anim.Play(clipName);
		}
	}
}
