/*
 * Shows the one editing panel that matches the Group of the entry at m_Select in m_MenuItem and
 * hides the other three. Wakeup and PushButton call it after changing either field. It also lets
 * code outside the inspector supply the FPS viewer.
 */
using UnityEngine;

public partial class DebugMenu : Singleton<DebugMenu>
{
    /// <summary>
    /// メニューアイテムに合わせてオブジェの表示非表示を行う
    /// </summary>
    public void SetObjActive()
    {

        // Each flag is true only for the group of the selected entry. A group value none of these
        // checks names hides all four panels.
        bool check1 = false;//編集グループ有効化フラグ
        bool check2 = false;//編集値グループ有効化フラグ
        bool check3 = false;//切り替えグループ有効化フラグ
        bool check4 = false;//ボタン2グループ有効化フラグ

        //編集文字列価値がグループ有効化フラグ
        if (m_MenuItem[m_Select].group == DebugMenuDefine.Group.EditString)
        {
            check1 = true;
        }

        //編集値グループ有効化フラグ
        if (m_MenuItem[m_Select].group == DebugMenuDefine.Group.EditNum)
        {
            check2 = true;
        }

        //切り替えグループ有効化フラグ
        if (m_MenuItem[m_Select].group == DebugMenuDefine.Group.OnOff)
        {
            check3 = true;
        }

        //ボタン2グループ有効化フラグ
        if (m_MenuItem[m_Select].group == DebugMenuDefine.Group.Button2)
        {
            check4 = true;
        }

        //編集文字列
        if (check1)
        {
            // The activeSelf test skips SetActiveRecursively when the group is already in the
            // wanted state.
            if (m_GroupEditString.activeSelf == false)
            {
                m_GroupEditString.SetActiveRecursively(true);
            }
        }
        else
        {
            if (m_GroupEditString.activeSelf == true)
            {
                m_GroupEditString.SetActiveRecursively(false);
            }
        }

        //編集値グループ
        if (check2)
        {
            if (m_GroupEditNum.activeSelf == false)
            {
                m_GroupEditNum.SetActiveRecursively(true);
            }
        }
        else
        {
            if (m_GroupEditNum.activeSelf == true)
            {
                m_GroupEditNum.SetActiveRecursively(false);
            }
        }

        //2ボタングループ
        if (check4)
        {
            if (m_GroupButton2.activeSelf == false)
            {
                m_GroupButton2.SetActiveRecursively(true);
            }
        }
        else
        {
            if (m_GroupButton2.activeSelf == true)
            {
                m_GroupButton2.SetActiveRecursively(false);
            }
        }

        //OnOffグループ
        if (check3)
        {
            if (m_GroupOnOff.activeSelf == false)
            {
                m_GroupOnOff.SetActiveRecursively(true);
            }
        }
        else
        {
            if (m_GroupOnOff.activeSelf == true)
            {
                m_GroupOnOff.SetActiveRecursively(false);
            }
        }


    }

    public void SetFpsViewer(FPS_Viewer viewer)
    {
        // Replaces the viewer assigned in the inspector. FpsSwitchng logs a warning instead of
        // toggling while this is null.
        m_FPS = viewer;
    }

    public static bool IsAllQuestUnlock()
    {
        return false;
    }

}
