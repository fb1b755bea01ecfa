// Stand-in for NGUI's UIButton: a button's colour reaction to hover and press; nothing is drawn.
using UnityEngine;

public class UIButton : MonoBehaviour
{
}
