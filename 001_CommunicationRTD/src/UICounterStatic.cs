/*
 * Shows Counter as digits on a fixed set of sprites from NumberSprites, with the least significant
 * digit at index 0. Update runs every frame, but UpdateSprite returns early while Counter equals
 * lastCounter. The digit offsets and centering follow the same rules as UICounterDynamic, except
 * that null sprite entries are skipped.
 */
using UnityEngine;

//いまの桁数専用
public class UICounterStatic : MonoBehaviour {
	public int Counter = 0;
	public int lastCounter = 0;
	public bool Center = false;
	public int Figure = 0;
	public float SpriteWidth = 0.0f;
	public bool FillZero = true;
	public UIAlignedSprite[] NumberSprites = null;
	public string ObjectName = null;

	//*******************************************************************************
	void Update () {
		UpdateSprite();
	}
	//*******************************************************************************
	void OnDestroy()
	{
		ObjectName = null;

		if( null != NumberSprites ){
			for(int i = 0; i < NumberSprites.Length; ++i){
				NumberSprites[i] = null;
			}
		}   
	}
	//*******************************************************************************
	public virtual void UpdateSprite(){

		int old = Figure;

		if(lastCounter == Counter){
			return;
		}
			
		int len = NumberSprites.Length;
		Figure = len;

		int num = Counter;

		Vector2 offset = new Vector2(0,0);

		int i = 0;
		for(;i < len;++i){
			// Digits beyond the sprite count are dropped: Counter 1234 on three sprites shows 234.
			offset.y = 10 - (num % 10);
			if( null != NumberSprites ){
				if( null != NumberSprites[i] ){
					NumberSprites[i].Offset = offset;
					NumberSprites[i].enabled = true;
				}
			}
			num /= 10;

			// Without FillZero, the sprites above the highest non-zero digit are hidden, and
			// Figure counts only the shown digits.
			if( 0 == num && !FillZero ){
				Figure = i + 1;
				break;
			}
		}
		
		++i;
		for(;i < len;++i){
			NumberSprites[i].enabled = false;
		}
		
		lastCounter = Counter;

		// Positions are recomputed only when the number of shown digits changes.
		if(old != Figure){
			Centering();
		}
	}
	//*******************************************************************************
	public void SetColor(Color color){

		int len = NumberSprites.Length;
		for(int i = 0; i < len; ++i){
			NumberSprites[i].color = color;
		}
	}
	//*******************************************************************************
	public void Hide(){
		int len = NumberSprites.Length;
		for(int i = 0; i < len; ++i){
			NumberSprites[i].enabled = false;
		}
	}
	//*******************************************************************************
	public void Centering(){

		float spriteWidth = (0.5f * SpriteWidth) * ((false == Center) ? -1.0f : Figure - 1.0f);

		if( null != NumberSprites ){
			int len = NumberSprites.Length;
			for(int i = 0; i < len; ++i){
				if(null != NumberSprites[i]){
					Vector3 localPosition					= NumberSprites[i].gameObject.transform.localPosition;
					localPosition.x				= spriteWidth;
					NumberSprites[i].gameObject.transform.localPosition = localPosition;
					// The offset advances only for non-null sprites, so null entries leave no gap.
					spriteWidth -= SpriteWidth;
				}
			}
		}
	}
}
