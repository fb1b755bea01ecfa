/*
 * Holds unit panels and a pushed flag for other code to use.
 */
using UnityEngine;

public class EvoPanel : MonoBehaviour
{
    public UnitPanel[] units;
    public bool isPushed;
}
