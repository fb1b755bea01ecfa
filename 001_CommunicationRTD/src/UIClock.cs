/*
 * Draws a digital clock and date from ClientData.GetNowTime() using digit sprites, a day-of-week
 * sprite and a blinking colon. Update compares each field with the value it last drew and redraws
 * only the fields that changed. When m_ForceUpdate is set, it redraws every field; Start and
 * SetVisible raise that flag so the next frame draws everything. SetUIAlignedSprite splits a value
 * into digits and hides leading zeros for hour and month. A shared alpha is pushed to every sprite
 * only when m_Alpha differs from the last value applied.
 */
using UnityEngine;

public class UIClock : MonoBehaviour
{
    [SerializeField] UIAlignedSprite[] m_Hour;
    [SerializeField] UIAlignedSprite[] m_Minite;
    [SerializeField] UIAlignedSprite[] m_Month;
    [SerializeField] UIAlignedSprite[] m_Day;
    [SerializeField] UISprite m_Colon;
    [SerializeField] UISprite m_Week;
    [SerializeField] UISprite[] m_Sprites;
    [SerializeField] bool m_ColonBlank;
    [SerializeField] float m_Alpha;

    float m_AlphaTemp;
    int m_OldHour;
    int m_OldMinite;
    int m_OldMonth;
    int m_OldDay;
    int m_OldWeek;
    bool m_ForceUpdate;

    readonly string[] DAY_OF_WEEK = new string[] { "date_Sun", "date_Mon", "date_Tue", "date_Wed", "date_Thu", "date_Fri", "date_Sat" };

    void Start()
    {
        m_OldHour = 0;
        m_OldMinite = 0;
        m_OldMonth = 0;
        m_OldDay = 0;
        m_OldWeek = 0;
        // Forcing the first redraw is needed because the cached values start at 0, so an hour or
        // minute of 0 would otherwise never be drawn.
        m_ForceUpdate = true;

        //覗木タイマー表示の有効設定
        if (!SaveDataManager.m_YTData.m_YTDateTime)
        {
            SetVisible(false);
        }
    }

    void Update()
    {
        System.DateTime nowTime = ClientData.GetNowTime();

        if (m_OldHour != nowTime.Hour || m_ForceUpdate)
        {
            SetUIAlignedSprite(nowTime.Hour, m_Hour, true);
            m_OldHour = nowTime.Hour;
        }

        if (m_OldMinite != nowTime.Minute || m_ForceUpdate)
        {
            SetUIAlignedSprite(nowTime.Minute, m_Minite, false);
            m_OldMinite = nowTime.Minute;
        }

        if (m_OldMonth != nowTime.Month || m_ForceUpdate)
        {
            SetUIAlignedSprite(nowTime.Month, m_Month, true);
            m_OldMonth = nowTime.Month;
        }

        if (m_OldDay != nowTime.Day || m_ForceUpdate)
        {
            SetUIAlignedSprite(nowTime.Day, m_Day, false);
            m_OldDay = nowTime.Day;
        }

        if (m_OldWeek != (int)nowTime.DayOfWeek || m_ForceUpdate)
        {
            // DayOfWeek casts to 0 for Sunday through 6 for Saturday, which matches the order of
            // DAY_OF_WEEK.
            m_Week.spriteName = DAY_OF_WEEK[(int)nowTime.DayOfWeek];
            m_Week.MakePixelPerfect();
            m_OldWeek = (int)nowTime.DayOfWeek;
        }

        if (m_ColonBlank)
        {
            // Blinks once per second: the colon is hidden for milliseconds 501 to 999 and shown
            // for 0 to 500.
            if (nowTime.Millisecond > 500)
            {
                m_Colon.enabled = false;
            }
            else
            {
                m_Colon.enabled = true;
            }
        }
        else
        {
            if (!m_Colon.enabled)
            {
                m_Colon.enabled = true;
            }
        }

        //アルファ値が変更されているか？
        if (m_Alpha != m_AlphaTemp)
        {
            m_AlphaTemp = m_Alpha;

            for (int i = 0; i < m_Hour.Length; i++)
            {
                m_Hour[i].alpha = m_Alpha;
            }

            for (int i = 0; i < m_Minite.Length; i++)
            {
                m_Minite[i].alpha = m_Alpha;
            }

            for (int i = 0; i < m_Month.Length; i++)
            {
                m_Month[i].alpha = m_Alpha;
            }

            for (int i = 0; i < m_Day.Length; i++)
            {
                m_Day[i].alpha = m_Alpha;
            }

            m_Colon.alpha = m_Alpha;
            m_Week.alpha = m_Alpha;

            for (int i = 0; i < m_Sprites.Length; i++)
            {
                m_Sprites[i].alpha = m_Alpha;
            }
        }
        // Cleared only after every field has been checked, so a forced redraw lasts for exactly
        // one frame.
        m_ForceUpdate = false; //常に強制アップデートは切る
    }

    /// <summary>
    /// Writes num into the sprites from right to left, one decimal digit each, by setting Offset.x
    /// to the digit on the shared "time_num" sprite; any higher digits that do not fit are dropped.
    /// With ZeroHide, leading zero digits are disabled. For hour 7 on two sprites, sprite 1 gets 7
    /// while sprite 0 gets 0 and is hidden.
    /// </summary>
    void SetUIAlignedSprite(int num, UIAlignedSprite[] sprites, bool ZeroHide)
    {
        int[] nums = null;
        if (ZeroHide)
        {
            nums = new int[sprites.Length];
        }

        for (int i = sprites.Length - 1; 0 <= i; --i)
        {
            // Every sprite is re-enabled first so that hiding from the previous value is undone,
            // for example when going from 9 to 10.
            sprites[i].enabled = true;
            sprites[i].spriteName = "time_num"; //数字0

            int a = num % 10;
            var v = new Vector2(0, 0);
            v.x = a;
            sprites[i].Offset = v;
            num = num / 10;

            if (ZeroHide)
            {
                nums[i] = a;
            }
        }

        if (ZeroHide)
        {
            // Stops before the last index, so a value of 0 still shows a single 0.
            for (int i = 0; i < nums.Length - 1; i++)
            {
                if (nums[i] == 0)
                {
                    sprites[i].enabled = false;
                }
                else
                {
                    break;
                }
            }
        }
    }

    public void SetVisible(bool visible)
    {
        m_ForceUpdate = true;
        gameObject.SetActive(visible);
    }
}
