using UnityEngine;

/// <summary>
/// Reads the engine's touch and mouse input for screens that only need to know that the player
/// tapped (the splash skip, the title). It lives across scenes from the first scene that has it.
/// </summary>
public class InputHelper : Singleton<InputHelper>
{
	protected override void Awake()
	{
		base.Awake();
		if (Singleton<InputHelper>.m_Instance == this)
		{
			DontDestroyOnLoad(base.gameObject);
		}
	}

	/// <summary>
	/// True in the frame a finger touched the screen or the left mouse button went down.
	/// </summary>
	public bool TouchBegin()
	{
		for (int i = 0; i < Input.touchCount; i++)
		{
			if (Input.GetTouch(i).phase == TouchPhase.Began)
			{
				return true;
			}
		}
		return Input.GetMouseButtonDown(0);
	}
}
