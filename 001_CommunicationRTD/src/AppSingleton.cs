/*
 * Keeps the first awakened instance of each derived type in Instance, destroys the game objects of
 * later duplicates, and clears Instance on quit.
 */
using UnityEngine;

public abstract class AppSingleton < T > : MonoBehaviour where T : AppSingleton< T > {

	[HideInInspector]
	public static T Instance;

	protected virtual void Awake()  {
		if (Instance == null)  {
			Instance = this as T;
		}
		else {
			Destroy( gameObject );
		}
	}

	protected virtual void OnApplicationQuit() {
		if (Instance == this as T) {
			Instance = null;
		}
	}
}
