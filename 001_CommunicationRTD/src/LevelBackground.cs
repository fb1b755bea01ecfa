using UnityEngine;

/// <summary>
/// Marks a background or sky prefab whose meshes fade out; LevelResources gives such prefabs a
/// LevelEffectSupport when it creates them.
/// </summary>
public class LevelBackground : MonoBehaviour
{
}
