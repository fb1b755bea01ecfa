/*
 * Drives the GameObject's legacy Animation component by clip name. It can play a clip, queue one
 * behind the current clip, play a clip followed by another, pause or resume every state, and
 * remove a clip. It can also report which enabled state has the most blend weight.
 */
using UnityEngine;

public class AnimationController : MonoBehaviour {

//=================================================================
//                      アニメーション
//=================================================================

	public void PlayAnimation( string AnimeName )
	{
		// Every state is stopped before the clip is looked up, so an unknown name leaves the
		// object stopped with only a warning logged.
		animation.Stop();
		
		AnimationClip Clip = animation.GetClip( AnimeName );
		
		if( Clip != null ){
		
			animation.clip = Clip;
			animation.CrossFade( AnimeName );

		}else{
		
			Debug.LogWarning(">AnimClip is not found. : "+ AnimeName );		
		}

	}

	public void PlayAnimationQue( string AnimeName )
	{
		// Nothing is stopped here, and an unknown name is silently ignored.
		AnimationClip Clip = animation.GetClip( AnimeName );
		
		if( Clip != null ){
			animation.CrossFadeQueued( AnimeName );
		}

	}

	public void PlayAnimation( string AnimeName, string NextAnimeName )
	{
		AnimationClip Clip;
		
		animation.Stop();
		
		Clip = animation.GetClip( AnimeName );

		if( Clip != null ){
		
			animation.Play( AnimeName );
		}
		
		// The second name is checked on its own, so it is still queued when the first clip is
		// missing.
		Clip = animation.GetClip( NextAnimeName );
		if( Clip != null ){
		
			animation.CrossFadeQueued( NextAnimeName );
		}
	}

	public Animation GetAnimation()
	{
		return animation;
	}


	//ブレンドを考慮してアニメーションの情報を取得
	public string GetPlayingAnimName()
	{
		// Only enabled states count, and the strict greater-than keeps the first state on a tie.
		// For example, during a fade with weights 0.3 and 0.7, the 0.7 state's name is returned.
		// If no state is enabled with weight above zero, the result is an empty string.
		float	weight = 0.0f;		//重み
		string	animName = string.Empty;
		
		foreach( AnimationState state in animation ){
			
			if( state.enabled && state.weight > weight ){

				animName = state.name;
				weight = state.weight;
			}
		}
		
		return animName;
		
	}

	//アニメーション一時停止
	public void PauseAnimation()
	{
		foreach( AnimationState state in animation ){
			
			state.speed = 0.0f;
		}
	}

	//アニメーション再生
	public void ReplayAnimation()
	{
		foreach( AnimationState state in animation ){
			
			// The speed is reset to 1 and not to any speed the state had before the pause.
			state.speed = 1.0f;
		}
	}

	//指定したアニメーションクリップを削除
	public void UnLoad( string name )
	{
		AnimationClip Clip = animation.GetClip( name );

		if( Clip != null ){

			animation.RemoveClip( Clip );
		}		
	}

}
