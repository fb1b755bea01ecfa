/*
 * Component holding one inspector-editable Color, m_MenuTileColor.
 */
using UnityEngine;

public class UISpriteColor : MonoBehaviour
{
    public Color m_MenuTileColor;
    
    public UISpriteColor()
    {

    }
}
