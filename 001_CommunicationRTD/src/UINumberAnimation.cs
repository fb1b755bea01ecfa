using UnityEngine;

/// <summary>
/// 数値の表示につけて、数値をパタパタ変化させる
/// </summary>
public class UINumberAnimation : MonoBehaviour {
	
	private float Phase;					//揺れる位相
	private float m_StartDelay;
	
	private Vector2 Position;			//開始位置
	
	private float Speed = 20;				//揺れる速さ
	private float Amp = 0.1f;
	
	/// <summary>
	/// Converts degrees to radians; Phase is in degrees.
	/// </summary>
	private readonly float CYCLE = ((2f * Mathf.PI) / 360f);
	
	
	// Use this for initialization
	void Awake () {
		Position = 	new Vector2(this.transform.position.x,this.transform.position.y);
		this.enabled = false;
	}
	
	// Update is called once per frame
	void Update () {
		if(m_StartDelay >= 0f)
		{
			m_StartDelay -= Time.deltaTime;
		}
		else
		{
			// Speed drops by 0.5 each frame, so the bounce slows down and ends once the sine turns
			// negative.
			Phase += Speed;
			float addY = Mathf.Sin(Phase * CYCLE);
			
			//ワンクッションだけいきなり負の値になるので、
			//負になる間だけサインカーブは見なかったことにして
			//負になった時点から無視
			if (addY < 0)
			{
				this.enabled = false;
				return;
			}
			
			Speed -= 0.5f;
			
			Vector3 pos = this.transform.position;
			// Only y is animated, around the y position captured in Awake.
			pos.y = (addY * Amp) + Position.y;
			this.transform.position = pos;
		}
	}
	
	
	
	/// <summary>
	/// アニメーション開始
	/// </summary>
	public void StartAnimation( float time )
	{
		this.enabled = true;
		m_StartDelay = time;
		Phase = 0;
		Speed = 20;
	}
}
