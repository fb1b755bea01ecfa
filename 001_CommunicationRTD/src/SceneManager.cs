using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves the game between its scenes and brings up the resident scene, whose objects (the
/// ResidentManager with its UI root, dialogs and fade mask, and the managers that every scene
/// uses) live across scene changes. isLoaded is false from a scene change until the new scene has
/// been loaded, and while the resident scene is coming up; UIBase screens wait for it.
/// </summary>
public class SceneManager : Singleton<SceneManager>
{
	/// <summary>Name of the scene that holds the objects living across scenes.</summary>
	public const string RESIDENT_SCENE_NAME = "Resident";

	static bool s_SceneLoading = false;
	static int s_SceneLoadFrame = 0;
	static bool s_ResidentLoading = false;

	/// <summary>
	/// False while a scene change or the resident load is still under way. A scene counts as
	/// loaded from the first frame after the change once the engine no longer loads a level.
	/// </summary>
	public static bool isLoaded
	{
		get
		{
			if (s_SceneLoading && !Application.isLoadingLevel && Time.frameCount > s_SceneLoadFrame)
			{
				s_SceneLoading = false;
			}
			return !s_SceneLoading && !s_ResidentLoading;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		if (Singleton<SceneManager>.m_Instance == this)
		{
			DontDestroyOnLoad(base.gameObject);
		}
	}

	/// <summary>
	/// Name of the scene for a scene index, or null for an index with no scene.
	/// </summary>
	public static string GetSceneName(GlobalDefines.SCENE_INDEX index)
	{
		switch (index)
		{
		case GlobalDefines.SCENE_INDEX.SPLASH:			return "Splash";
		case GlobalDefines.SCENE_INDEX.TITLE:			return "TitleMenu";
		case GlobalDefines.SCENE_INDEX.TUTORIAL:		return "Tutorial";
		case GlobalDefines.SCENE_INDEX.MAIN_MENU:		return "MainMenu";
		case GlobalDefines.SCENE_INDEX.MAIN_GAME:		return "Main";
		case GlobalDefines.SCENE_INDEX.YORISHIRO_TREE:	return "YorishiroTree";
		}
		return null;
	}

	/// <summary>
	/// Loads the scene of index. A normal load replaces the current scene (objects kept with
	/// DontDestroyOnLoad stay); an additive one adds the scene to the current one.
	/// </summary>
	public static void ChangeScene(GlobalDefines.SCENE_INDEX index, bool isAdditive = false)
	{
		string sceneName = GetSceneName(index);
		if (sceneName == null)
		{
			Debug.LogError(">ChangeScene : no scene for " + index.ToString());
			return;
		}
		Debug.Log(">ChangeScene : " + sceneName);
		s_SceneLoading = true;
		s_SceneLoadFrame = Time.frameCount;
		if (isAdditive)
		{
			Application.LoadLevelAdditive(sceneName);
		}
		else
		{
			Application.LoadLevel(sceneName);
		}
	}

	/// <summary>
	/// Loads the resident scene beside the current one unless its ResidentManager is already up.
	/// Once it is loaded, every root object it brought is kept across scene changes and the
	/// ResidentManager sets itself up (SetDontDestroyOnLoad).
	/// </summary>
	public void LoadResident()
	{
		if (s_ResidentLoading || Singleton<ResidentManager>.Instance != null)
		{
			return;
		}
		s_ResidentLoading = true;
		HashSet<GameObject> before = new HashSet<GameObject>(GetRootObjects());
		Application.LoadLevelAdditive(RESIDENT_SCENE_NAME);
		StartCoroutine(WaitResident(before, Time.frameCount));
	}

	private IEnumerator WaitResident(HashSet<GameObject> before, int startFrame)
	{
		while (Application.isLoadingLevel || Time.frameCount <= startFrame)
		{
			yield return null;
		}
		foreach (GameObject root in GetRootObjects())
		{
			if (!before.Contains(root))
			{
				DontDestroyOnLoad(root);
			}
		}
		if (Singleton<ResidentManager>.Instance != null)
		{
			ResidentManager.SetDontDestroyOnLoad();
		}
		else
		{
			Debug.LogError(">LoadResident : the scene " + RESIDENT_SCENE_NAME + " has no ResidentManager");
		}
		s_ResidentLoading = false;
	}

	private static List<GameObject> GetRootObjects()
	{
		List<GameObject> roots = new List<GameObject>();
		GameObject[] objects = Object.FindObjectsOfType<GameObject>();
		for (int i = 0; i < objects.Length; i++)
		{
			if (objects[i] != null && objects[i].transform.parent == null)
			{
				roots.Add(objects[i]);
			}
		}
		return roots;
	}
}
