/*
 * Shows one friend entry: a unit panel, the user name, the rank and a coarse last-play time.
 * SetFavorite keeps the favorite flag in the data and the icon in step.
 */
using System;
using System.Diagnostics;
using UnityEngine;

public class FriendPanel : MonoBehaviour
{
    public void Setup(CommunicationRTD.FriendData data, bool newFlag)
    {
        this.friendData = data;
        // friendData is stored before this check, so a null entry clears it while the labels keep
        // their old text.
        if (data == null)
        {
            return;
        }
        this.unitPanel.Setup(data.unit, 0, false, newFlag, data.isFavorite, UnitPanel.FUNC.DETAIL_LONG);
        this.m_UserName.text = data.user_name;
        // supportEncoding lets an NGUI label parse markup in its text, and it is turned on only
        // for invalid entries.
        if (data.isInvalid)
        {
            this.m_UserName.supportEncoding = true;
        }
        else
        {
            this.m_UserName.supportEncoding = false;
        }
        this.m_LastLogin.text = "dummy";
        this.m_UserRank.SetNumber(data.rank);
        TimeSpan timeSpan = DateTime.UtcNow - this.friendData.last_play_date;
        double totalHours = timeSpan.TotalHours;
        double totalDays = timeSpan.TotalDays;
        double totalMinutes = timeSpan.TotalMinutes;
        UnityEngine.Debug.LogWarning(">DeltaTotalMin : " + totalMinutes);
        // Elapsed time is truncated: 30 seconds shows 1 minute, 5.9 hours shows 5 hours, and 50
        // hours shows 2 days.
        if (totalHours < 1.0)
        {
            if (totalMinutes < 1.0)
            {
                totalMinutes = 1.0;
            }
            this.m_LastLogin.text = string.Empty + (int)totalMinutes + GameText.Get("FRD_MIN");
        }
        else if (totalHours < 24.0)
        {
            this.m_LastLogin.text = string.Empty + (int)totalHours + GameText.Get("FRD_HOUR");
        }
        else
        {
            this.m_LastLogin.text = string.Empty + (int)totalDays + GameText.Get("FRD_DAYS");
        }
    }

    public void SetFavorite(bool favorite)
    {
        this.friendData.SetFavorite(favorite);
        this.unitPanel.UpdateFavoriteIcon(favorite);
    }

    public UnitPanel unitPanel;

    public CommunicationRTD.FriendData friendData;

    public UILabel m_UserName;

    public UILabel m_LastLogin;

    public MultiNumber m_UserRank;
}
