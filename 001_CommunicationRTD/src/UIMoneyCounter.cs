/*
 * Shows the player's money with the inherited counter sprites. When the money differs from the
 * last shown value, the digits scroll for ten frames, and then the new value is written.
 */
using UnityEngine;

/// <summary>
/// 通貨カウンター
/// </summary>
public class UIMoneyCounter : UICounterStatic {

	private int LastCounter = 0;
	private bool flg = false;
	private float count = 10f;
	// Use this for initialization
	void Start () {
		LastCounter = Counter;
		Centering();
	}
	
	// Update is called once per frame
	void Update () {
		// The new value is written in the same frame that RollUp finishes. The coin effect plays
		// only when the amount rose.
		if(LastCounter != PlayerData.GetMoney())
		{
			flg = true;
		}

		if(flg == true)
		{
			RollUp();
		}

		if( flg == false && LastCounter != PlayerData.GetMoney())
		{
			if(LastCounter < PlayerData.GetMoney())
			{
				//もらって多い時だけエフェクト呼ぶ
				Singleton<ParticleManager>.Instance.CreateAutoDestroyParticle(EffectData.EffectID.COIN_GET, this.transform.position, false);
			}
			LastCounter = PlayerData.GetMoney();
			
			Counter = PlayerData.GetMoney();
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
