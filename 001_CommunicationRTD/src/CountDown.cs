/*
 * Counts a float time down and keeps a sprite-strip digit in step with it. Init sets the time and
 * plays the intro, each CalcElapsedTime call subtracts the frame time, and Exit plays the outro
 * and zeroes the time.
 */
using UnityEngine;

/// <summary>
/// カウントダウンクラス
/// </summary>
public sealed class CountDown : MonoBehaviour {
	/// <summary>残り時間アニメーション用のUIAlignedSprite</summary>
	public UIAlignedSprite	counter;

	/// <summary>現在の時間</summary>
	public float	CurrentTimeSec;


	/// <summary> 初期時間の設定 </summary>
	public void Init(float time){
		CurrentTimeSec = time;
		this.gameObject.SetActiveRecursively(true);
		this.animation.Play("countdown_in");
	}


	/// <summary> 時間表示の初期設定 </summary>
	public void Start ()
	{
		int Number = (int)CurrentTimeSec;
		Vector2	offset = new Vector2(0,0);
		// Shows the ones digit of the whole seconds as a vertical offset. For example, 7.4 seconds
		// truncates to 7, giving offset 3, and 10.0 gives 0 and offset 10.
		offset.y = 10-(Number%10);
		counter.Offset = offset;
	}

	/// <summary> タイムの更新 </summary>
	public void CalcElapsedTime ()
	{
		int Number1 = (int)CurrentTimeSec;
		CurrentTimeSec -= Time.deltaTime;			//時間経過の更新
		int Number2 = (int)CurrentTimeSec;
		// The tick animation plays only on the frame where the whole-second part drops, for
		// example from 5.02 to 4.98.
		if(Number2 != Number1){
			counter.animation.Play("countdown_number");
		}
		Vector2	offset = new Vector2(0,0);
		// Adding one makes the display round up, so 4.6 seconds truncates to 4 and shows as 5
		// (offset 5).
		Number2 ++;
		offset.y = 10-(Number2%10);
		counter.Offset = offset;
	}
	
	/// <summary> カウントダウンの終了処理 </summary>
	public void Exit(){
		this.animation.Play("countdown_out");
		CurrentTimeSec = 0.0f;
	}
}
