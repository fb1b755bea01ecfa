using UnityEngine;

/// <summary>
/// Debug dialog of the unit detail screen for trying a unit's motions. The screen only holds a
/// reference to it; it has no behaviour of its own here.
/// </summary>
public class DebugDialogUnitMotion : MonoBehaviour
{
}
