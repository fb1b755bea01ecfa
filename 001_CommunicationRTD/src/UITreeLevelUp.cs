/*
 * Plays the tree level-up sequence as a state machine that Update steps through: screen mask, soul
 * effect, shine, fade out, model swap, fade in with the level-up banner, and finally the result
 * dialog. Each step starts its effects and waits until they report finished before moving on. The
 * component is disabled while idle, so Update runs only from StartTreeLevelUpUI until STEP_END.
 * STEP_END opens m_LvUpDialog, turns the UI mask off and disables the component again.
 */
using UnityEngine;

public class UITreeLevelUp : MonoBehaviour
{
    /// <summary>
    /// Update walks through the values in this order; STEP_NONE means idle.
    /// </summary>
    public enum eTreeEvoStep
    {
        STEP_NONE = 0,
        STEP_SCREENMASK,
        STEP_SOUL,
        STEP_SHINE,
        STEP_FADEOUT,
        STEP_CHANGE,
        STEP_FADEIN,
        STEP_END,

        MAX
    };

    eTreeEvoStep m_Step;

    [SerializeField] YorishiroTreeUIManager m_UIManager;
    [SerializeField] GameObject m_SoulObject;
    [SerializeField] ParticleSystem m_SoulParticle;
    [SerializeField] Animation m_SoulAnimation;
    [SerializeField] ParticleSystem m_ShineParticle;
    [SerializeField] TreeManager m_TreeManager;
    [SerializeField] ParticleSystem m_TreeEvoOutAnime;
    [SerializeField] float m_TreeEvoOutAnimeDelay;
    [SerializeField] GameObject m_LvUp;
    [SerializeField] float m_LvUpDelay;
    float m_LvUpCount;
	[SerializeField] UIDialogYTLvUp m_LvUpDialog;

    void Start()
    {
        m_Step = UITreeLevelUp.eTreeEvoStep.STEP_NONE;
        // Disabled so Update does not run until StartTreeLevelUpUI enables it.
        enabled = false;
        m_SoulObject.SetActive(false);
        m_LvUp.SetActive(false);
    }

    void Update()
    {
        switch (m_Step)
        {
            case eTreeEvoStep.STEP_SCREENMASK:
                if (!m_UIManager.IsDlgScreenMaskPlaying())
                {
                    m_SoulObject.SetActive(true);
                    m_SoulParticle.Play();
                    m_SoulAnimation.Play();

                    m_Step = eTreeEvoStep.STEP_SOUL;
                }
                break;
            case eTreeEvoStep.STEP_SOUL:
                if (!m_SoulAnimation.isPlaying)
                {
                    m_ShineParticle.Play();
                    m_Step = eTreeEvoStep.STEP_SHINE;
                }
                break;
            case eTreeEvoStep.STEP_SHINE:
                if (!m_ShineParticle.isPlaying)
                {
                    Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDGetTreasure);
                    m_UIManager.PlayScreenMask_Out(true);
                    m_Step = eTreeEvoStep.STEP_FADEOUT;
                }
                break;
            case eTreeEvoStep.STEP_FADEOUT:
                if (!m_UIManager.IsPlayScreenMask())
                {
                    // The model swap happens while the screen is masked out, and STEP_CHANGE waits
                    // for it to finish before fading back in.
                    m_TreeManager.UpdateTreeModel();
                    m_UIManager.HideDlgScreenMask();
                    m_SoulParticle.Stop();
                    m_SoulObject.SetActive(false);
                    m_Step = eTreeEvoStep.STEP_CHANGE;
                }
                break;
            case eTreeEvoStep.STEP_CHANGE:
                if (m_TreeManager.IsUpdateModelEnd())
                {
                    m_UIManager.PlayScreenMask_In(true);
                    m_Step = eTreeEvoStep.STEP_FADEIN;
                    m_TreeEvoOutAnime.startDelay = m_TreeEvoOutAnimeDelay;
                    m_TreeEvoOutAnime.Play();

                    // A delay of exactly 0 shows the banner at once. Otherwise m_LvUpCount counts
                    // down by frame time in STEP_FADEIN, so a delay of 0.5 shows the banner after
                    // about half a second.
                    if (m_LvUpDelay == 0)
                    {
                        m_LvUp.SetActive(true);
                        m_LvUp.animation.Play("UI_tree_evo_01");
                        m_LvUpCount = 0;
                    }
                    else
                    {
                        m_LvUpCount = m_LvUpDelay;
                    }
                }
                break;
            case eTreeEvoStep.STEP_FADEIN:
                // Moving to STEP_END needs the fade, the particle effect and the banner animation
                // all finished with no countdown left. While the countdown runs, m_LvUpCount is
                // above 0, so only the else branch can run.
                if (!m_UIManager.IsPlayScreenMask() && !m_TreeEvoOutAnime.isPlaying && (m_LvUpCount == 0) && !m_LvUp.animation.isPlaying)
                {
                    m_Step = eTreeEvoStep.STEP_END;
                }
                else if (m_LvUpCount > 0)
                {
                    m_LvUpCount -= Time.deltaTime;
                    if (m_LvUpCount <= 0)
                    {
                        m_LvUp.SetActive(true);
                        m_LvUp.animation.Play("UI_tree_evo_01");
                        // Set to exactly 0 so the end check, which compares against 0, can pass.
                        m_LvUpCount = 0;
                    }
                }
                break;
            case eTreeEvoStep.STEP_END:
				m_LvUpDialog.DialogOpen();
                m_UIManager.SetUIMaskEnable(false);
                m_Step = eTreeEvoStep.STEP_NONE;
                enabled = false;
                m_SoulObject.SetActive(false);
                m_LvUp.SetActive(false);
                break;
        }
    }

    public void StartTreeLevelUpUI()
    {
        // Ignored while a sequence is running, so repeated calls do not restart it.
        if (m_Step != UITreeLevelUp.eTreeEvoStep.STEP_NONE)
        {
            return;
        }
        m_UIManager.StartTreeLvUP();
        m_Step = eTreeEvoStep.STEP_SCREENMASK;
        m_UIManager.ShowDlgScreenMask();
        enabled = true;
    }
}
