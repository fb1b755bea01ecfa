/*
 * On start, unloads unused assets and forces a garbage collection.
 */
using System;
using UnityEngine;

public class LoadScene : MonoBehaviour
{
	private void Start()
	{
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}

	private void Update()
	{
	}
}
