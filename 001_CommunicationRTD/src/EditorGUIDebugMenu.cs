/*
 * Declares a singleton type that adds no members of its own.
 */
using UnityEngine;

public class EditorGUIDebugMenu : Singleton<EditorGUIDebugMenu>
{
}
