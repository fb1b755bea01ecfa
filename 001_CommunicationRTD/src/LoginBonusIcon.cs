/*
 * Fills in one day cell of a monthly login bonus calendar. Init shows the sprite matching the
 * present type, labels the day, and places the stamp sprite at index 5 with a small random offset
 * and tilt. One static generator, seeded from the user id plus the month, is shared by every icon.
 * PlayStump animates today's stamp, and Update plays a sound halfway through that animation.
 */
using System;
using UnityEngine;

public class LoginBonusIcon : MonoBehaviour
{
	/// <summary>
	/// Created once and shared by every icon until ClearRandom. A given user and month produce the
	/// same sequence, so the jitter repeats when icons are set up in the same order.
	/// </summary>
	private static System.Random m_cRand;

	[SerializeField]
	public UISprite m_IconBG;
	[SerializeField]
	public UILabel m_LabelDays;
	[SerializeField]
	public UISprite[] m_IconArray;

	[HideInInspector]
	public int m_PresentType;
	[HideInInspector]
	public int m_PresentParam;
	[HideInInspector]
	private bool m_bIsPlayStump;

	public static void InitRandom(int nMonth)
	{
		if (LoginBonusIcon.m_cRand == null)
		{
			LoginBonusIcon.m_cRand = new System.Random((int)(ClientData.m_ComPlayerData.user_id + nMonth));
		}
	}

	public static void ClearRandom()
	{
		LoginBonusIcon.m_cRand = null;
	}

	public bool Init(MasterDataRTD.MonthlyLoginBonusMaster BonusParam, int nMonth, int nDay, bool isStump, bool isPlayTodayStump)
	{
		LoginBonusIcon.InitRandom(nMonth);
		this.m_PresentType = BonusParam.present_type;
		this.m_PresentParam = BonusParam.present_param;
		this.m_LabelDays.text = nDay.ToString();
		for (int i = 0; i < this.m_IconArray.Length; i++)
		{
			if (this.m_IconArray[i])
			{
				this.m_IconArray[i].gameObject.SetActiveRecursively(i == this.m_PresentType);
			}
		}
		if (this.m_PresentType == 4)
		{
			Singleton<UnitIconManager>.Instance.SetUpUnitIconSprite(this.m_IconArray[4], ClientData.GetUnitMasterRecord(this.m_PresentParam).icon_name);
		}
		// Shows an existing stamp only for stamped days other than today. Today's stamp appears
		// through PlayStump instead.
		this.m_IconArray[5].gameObject.SetActiveRecursively(isStump && !isPlayTodayStump);
		if (isStump)
		{
			Vector3 localPosition = this.m_IconArray[5].transform.localPosition;
			// Next(-1000, 1000) * 0.01 gives offsets from -10 up to 9.99 units, and the same range
			// in degrees for the tilt.
			localPosition.x += (float)LoginBonusIcon.m_cRand.Next(-1000, 1000) * 0.01f;
			localPosition.y += (float)LoginBonusIcon.m_cRand.Next(-1000, 1000) * 0.01f;
			this.m_IconArray[5].transform.localPosition = localPosition;
			this.m_IconArray[5].transform.localRotation = Quaternion.Euler(0f, 0f, (float)LoginBonusIcon.m_cRand.Next(-1000, 1000) * 0.01f);
		}
		base.enabled = isStump;
		return true;
	}

	static LoginBonusIcon()
	{
	}

	private void Awake()
	{
	}

	private void Update()
	{
		if (this.m_bIsPlayStump)
		{
			// Reaching half the length of "Stump_in" plays the sound once, then disables the
			// component until the next PlayStump.
			AnimationState animationState = this.m_IconArray[5].animation["Stump_in"];
			if (animationState.time >= animationState.length * 0.5f)
			{
				if (Singleton<SoundManager>.Instance != null)
				{
					Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDGetTreasure);
				}
				this.m_bIsPlayStump = false;
				base.enabled = false;
			}
		}
	}

	/// <summary>
	/// Only types 1 to 4 have text, and any other type returns an empty string. Type 4 shows the
	/// unit's name rather than the raw parameter.
	/// </summary>
	public string GetPresentText()
	{
		string result = string.Empty;
		switch (this.m_PresentType)
		{
		case 1:
			result = string.Format(GameText.Get("LOGINBONUS_1_1"), this.m_PresentParam);
			break;
		case 2:
			result = string.Format(GameText.Get("LOGINBONUS_1_2"), this.m_PresentParam);
			break;
		case 3:
			result = string.Format(GameText.Get("LOGINBONUS_1_3"), this.m_PresentParam);
			break;
		case 4:
			result = string.Format(GameText.Get("LOGINBONUS_1_4"), ClientData.GetUnitMasterRecord(this.m_PresentParam).name);
			break;
		}
		return result;
	}

	public void PlayStump()
	{
		if (this.m_IconArray[5])
		{
			this.m_IconArray[5].gameObject.SetActiveRecursively(true);
			this.m_IconArray[5].animation.Play("Stump_in");
			this.m_bIsPlayStump = true;
			base.enabled = true;
		}
	}
}
