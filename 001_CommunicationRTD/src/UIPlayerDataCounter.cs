/*
 * Works like the money counter but tracks money, event points or unit experience, as chosen by
 * m_CountDataType. A change waits m_CountDelay seconds, scrolls the digits for ten frames, and
 * then writes the new value; the coin effect plays only on an increase.
 */
using UnityEngine;

/// <summary>
/// プレーヤーデータカウンター
/// </summary>
public class UIPlayerDataCounter : UICounterStatic {
	public enum CountData{
		Money,
		SpPoint,
		Exp,
	}

	private int LastCounter = 0;
	public CountData m_CountDataType = CountData.Money;	//カウントするの種別
	public float m_CountDelay = 0f;				//カウント開始する間隔
	private float m_CalcCountDelay = 0f;
	private bool flg = false;
	private float count = 10f;
	// Use this for initialization
	void Start () {
		LastCounter = Counter;
		Centering();
	}
	
	// Update is called once per frame
	void Update () {
		int tempData = 0;
		switch(m_CountDataType)
		{
		case CountData.Money:
			tempData = PlayerData.GetMoney();
			break;
		case CountData.SpPoint:
			tempData = PlayerData.GetEventPoint();
			break;
		case CountData.Exp:
			tempData = PlayerData.GetUnitExp();
			break;
		}

		if(LastCounter != tempData)
		{
			if(flg == false)
			{
				// The delay is loaded only when a roll starts, so further changes during the roll
				// do not restart it. For example, 0.5 holds the digits still for about half a
				// second.
				m_CalcCountDelay = m_CountDelay;
			}
			flg = true;
		}

		if(flg == true)
		{
			if( m_CalcCountDelay <= 0f )
			{
				m_CalcCountDelay = 0f;
				RollUp();
			}
			else
			{
				m_CalcCountDelay -= Time.deltaTime;
			}
		}

		if( flg == false && LastCounter != tempData)
		{
			if(LastCounter < tempData)
			{
				//もらって多い時だけエフェクト呼ぶ
				Singleton<ParticleManager>.Instance.CreateAutoDestroyParticle(EffectData.EffectID.COIN_GET, this.transform.position, false);
			}
			LastCounter = tempData;
			
			Counter = tempData;
			UpdateSprite();
			count = 10f;
		}
	}
	
	private void RollUp()
	{
		for(int i = 0;i < NumberSprites.Length;i++)
		{
			if(NumberSprites[i] != null)
			{
				NumberSprites[i].Offset = new Vector2(0f,count);
			}
		}
		count -= 1f;
		
		if(count <= 0)
		{
			flg = false;
		}
	}
}
