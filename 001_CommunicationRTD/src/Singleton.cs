/*
 * Gives each derived type T one static instance. The first object to run Awake claims it, later
 * copies destroy their own GameObject, and the slot is cleared when its owner is destroyed.
 */
using System;
using UnityEngine;

public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
	[NonSerialized]
	protected static T m_Instance;

	public static T Instance
	{
		get
		{
			return Singleton<T>.m_Instance;
		}
	}

	public static T GetInstance()
	{
		return Singleton<T>.m_Instance;
	}

	protected virtual void Awake()
	{
		// Subclasses that override Awake must call base.Awake, or the instance is never set.
		if (Singleton<T>.m_Instance == null)
		{
			Singleton<T>.m_Instance = (this as T);
		}
		else
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	protected virtual void OnDestroy()
	{
		if (Singleton<T>.m_Instance == (this as T))
		{
			Singleton<T>.m_Instance = (T)((object)null);
		}
	}
}
