/*
 * Shows a non-negative integer as a row of digit sprites whose count can grow and shrink.
 * CalculationFigure sizes Sprites to the number of decimal digits in Counter, creating children
 * from the ObjectName asset or destroying extras. UpdateSprite then writes one digit per sprite,
 * and Centering lays the sprites out. lastCounter caches the last drawn value, so SetDirty is
 * needed to force a redraw when Counter has not changed.
 */
using System.Collections.Generic;
using UnityEngine;

//動的に桁数の増減が出来る
public class UICounterDynamic : MonoBehaviour {
	public int Counter = 0;
	public int lastCounter = 0;
	public bool Center = false;
	public int Figure = 0;
	public float SpriteWidth = 0.0f;
	public bool FillZero = true;
	public string ObjectName = null;
	/// <summary>
	/// Index 0 holds the ones digit, index 1 the tens, and so on.
	/// </summary>
	public List<UIAlignedSprite> Sprites = new List<UIAlignedSprite>(8);

	//*******************************************************************************
	protected virtual void OnDestroy() 
	{
		if( null != Sprites ){
			Sprites.Clear();
			Sprites = null;
		}
	}
	//*******************************************************************************
	public virtual void CalculationFigure()
	{
		// Counts digits by repeated division: 345 gives 3. A Counter of 0 passes no loop and is
		// raised to 1, so zero still shows one digit.
		int num = Counter;
		int figure = 0;  //なんケタあるのか?

		while(0 != num){
			num /= 10;
			figure++;
		}

		if(0 == figure){
			figure = 1;
		}

		Debug.LogWarning(">Call Calculation : "+figure);
		Debug.LogWarning(">Sprite Count : "+Sprites.Count);
		int i;
		if(Sprites.Count < figure){     //桁数の追加
			for(i = Sprites.Count; i < figure; ++i){
				GameObject obj = null;
				obj = Instantiate(AssetLoader.Load(ObjectName), transform.position, transform.rotation) as GameObject;
				obj.transform.parent = transform;
				Sprites.Add(obj.GetComponent<UIAlignedSprite>());
			}
		}else if(Sprites.Count != figure){  //桁数が減った
			for(i = figure; i < Sprites.Count; ++i){
				Destroy(Sprites[i].gameObject);
			}
			int count = Sprites.Count - figure;
			Sprites.RemoveRange(figure, count);
		}
	}
	//*******************************************************************************
	public void SetColor(Color color){

		int len = Sprites.Count; 
		for(int i = 0; i < len; ++i){
			Sprites[i].color = color;
		}
	}
	//*******************************************************************************
	public void SetDirty(){
		lastCounter = Counter - 1;
	}
	//*******************************************************************************
	public void UpdateSprite(){

		int old = Figure;

		if(lastCounter == Counter){
			return;
		}
			
		int num = Counter;
		int len = Sprites.Count;

		Figure = len;

		Vector2 offset = new Vector2(0,0);

		int i = 0;
		for(;i < len;++i){

			// The sprite's offset selects the digit: digit 3 gives offset 7, and digit 0 gives 10.
			offset.y = 10 - (num % 10);
			Sprites[i].Offset = offset;
			Sprites[i].enabled = true;
			num /= 10;

			// Without FillZero, drawing stops after the highest non-zero digit. With Counter 42
			// and four sprites, Figure becomes 2, and the loop below hides sprites 2 and 3.
			if( 0 == num && !FillZero ){
				Figure = i + 1;
				break;
			}
		}
		++i;
		for(;i < len;++i){
			Sprites[i].enabled = false;
		}
		

		lastCounter = Counter;

		if(old != Figure){
			Centering();
		}
	}
	//*******************************************************************************
	public void Centering(){
		// When Center is false, the ones digit sits at -SpriteWidth/2 and each later digit moves
		// one width left. When it is true, the row starts at SpriteWidth*(Figure-1)/2, so Figure 3
		// with width 20 gives 20, 0 and -20.
		float spriteWidth = (0.5f * SpriteWidth) * ((false == Center) ? -1.0f : Figure - 1.0f);

		int len = Sprites.Count; 
		for(int i = 0; i < len; ++i){
			Vector3 localPosition					= Sprites[i].gameObject.transform.localPosition;
			       localPosition.x				= spriteWidth;
			Sprites[i].gameObject.transform.localPosition = localPosition;

			spriteWidth -= SpriteWidth;
		}
	}
	//*******************************************************************************
	public void Hide(){
		int len = Sprites.Count; 
		for(int i = 0; i < len; ++i){
			Sprites[i].enabled = false;
		}
	}
}
