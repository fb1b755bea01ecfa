/*
 * Represents a treasure placed on a grid cell, with a reference count and a fading tint. Each
 * frame, Update asks LevelPanelManager for a position-based alpha. When that alpha changes or a
 * fade is still running, Update counts fadeTime down and recolours every child renderer. Show,
 * Hide, SetAlpha and SetColor start fades. Killed zeroes the count and fades out, and CanRelease
 * becomes true once both the count and the fade reach zero.
 */
using UnityEngine;
using System;

public class Treasure : MonoBehaviour
{
	public enum Type
	{
		NOMONEY_RANDOM = 1,	// ランダムアイテム
		RANDOM = 2,			// ランダムアイテム(AP系除く)
		LIFE = 3,			// HP回復
		SOUL = 4,			// AP回復
		ATTRIBUTE = 5,		// 属性
		MONEY = 6,			// マネー
		
	}
	
	public delegate void ActionHandler();
	
	[HideInInspector]
	public int CellIndexX;
	
	[HideInInspector]
	public int CellIndexY;

	[HideInInspector]
	public int RefCount;

	private float posAlpha = 1f;
	private Color meshColor = new Color(1f,1f,1f,1f);

	private Color fadeColor = new Color(1f,1f,1f,1f);
	private float fadeTimeStart = 1f;
	private float fadeTime;

	public Type type;

	public GameObject animeObj;

	public ActionHandler Action = delegate(){
	};

	/// <summary>
	/// RefCount starts at 1, so CanRelease stays false until Killed or another change lowers it.
	/// </summary>
	public void Init(int _type)
	{
		RefCount = 1;
		this.type = (Type)_type;
	}
	
	public void SetCell(int cellx, int celly)
	{
		CellIndexX = cellx;
		CellIndexY = celly;
	}

	static ActionHandler sj;
	
	
	public bool CanRelease()
	{
		return RefCount <= 0 && fadeTime <= 0;
	}

	// Update is called once per frame
	void Update ()
	{
		if (UpdatePositionAlpha() || fadeTime > 0f)
		{
			fadeTime -= Time.deltaTime;
			if (fadeTime < 0f) fadeTime = 0f;
			UpdateColor();
		}
	}

	public void Killed()
	{
		RefCount = 0;
		Hide();
	}

	private bool UpdatePositionAlpha()
	{
		float newPosAlpha = LevelPanelManager.Instance.GetPositionAlpha( this.transform.localPosition );
		if ( posAlpha != newPosAlpha)
		{
			posAlpha = newPosAlpha;
			return true;
		}

		return false;
	}

	private void UpdateColor()
	{
		Color color = fadeColor;
		color.a *= posAlpha;
		// Blends toward the target by the ratio fadeTime/fadeTimeStart. With SetAlpha(0,1) and
		// 0.25 s elapsed, the ratio is 0.75, so the colour is three quarters old and one quarter
		// target. Because meshColor is updated every frame, the blend compounds until fadeTime
		// reaches 0 and the target is set exactly.
		meshColor = Color.Lerp(color, meshColor, fadeTime / fadeTimeStart);
		// Renderers at zero alpha are disabled rather than drawn transparent.
		bool enabled = meshColor.a > 0f;
		Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
		foreach (Renderer renderer in renderers)
		{
			renderer.material.color = meshColor;
			renderer.enabled = enabled;
		}
	}

	public void Show()
	{
		SetAlpha(1f, 1f);
	}

	public void Hide()
	{
		SetAlpha(0f, 1f);
	}

	public void SetColor(Color color, float time)
	{
		fadeColor = color;
		fadeTime = time;
		// The 0.01 floor keeps the Lerp ratio from dividing by zero when time is 0. A zero-time
		// colour is then applied only on a frame when posAlpha changes, because fadeTime is
		// already 0.
		fadeTimeStart = Mathf.Max(0.01f, time);
	}

	public void SetAlpha(float alpha, float time)
	{
		// Starts from the colour currently shown and changes only its alpha, so Show and Hide keep
		// the hue.
		fadeColor = meshColor;
		fadeColor.a = alpha;
		SetColor(fadeColor, time);
	}



}
