using UnityEngine;
using Prime31;

public class PlayGameServicesManager : Singleton<PlayGameServicesManager>
{
    protected override void Awake()
    {
        base.Awake();

        DontDestroyOnLoad(this.transform.gameObject);
        PlayGameServices.setWelcomeBackToastSettings(GPGToastPlacement.Top, 0);
        PlayGameServices.setAchievementToastSettings(GPGToastPlacement.Top, 0);
    }

    #region Sign-In,out判定
    public void SignIn()
    {
        if (!IsSignIn())
        {
            PlayGameServices.authenticate();
        }
    }
    public void SignOut()
    {
        if (IsSignIn())
        {
            PlayGameServices.signOut();
        }
    }
    public bool IsSignIn()
    {
        return PlayGameServices.isSignedIn();
    }
    #endregion
    #region 各機能の詳細

#if UNITY_ANDROID

    /// <summary>
    /// 達成したアチーブメントのリスト一覧を表示する
    /// </summary>
    public void ShowAchievementList()
    {
        if (IsSignIn())
        {
            PlayGameServices.showAchievements();
        }
    }

    /// <summary>
    /// アチーブメントの達成/未達成 を更新
    /// </summary>
    /// <param name="AchievementId">AchievementId</param>
    public void SetUnlockAchievement(string AchievementId)
    {
        if (IsSignIn() && !string.IsNullOrEmpty(AchievementId))
        {
            PlayGameServices.unlockAchievement(AchievementId, true);
        }
    }

    /// <summary>
    /// ランキングリスト一覧を表示する
    /// </summary>
    public void ShowLeaderboardList()
    {
        if (IsSignIn())
        {
            PlayGameServices.showLeaderboards();
        }
    }

    /// <summary>
    /// リーダーボードのスコア更新
    /// </summary>
    /// <param name="LeaderboardId">LeaderboardId</param>
    /// <param name="score">スコア</param>
    public void SetLeaderboardScore(string LeaderboardId, long score)
    {
    }
#endif

    #endregion
}
