/*
 * Shows a floating experience number beside a label whose text comes from GameText, spawns a
 * particle at it, briefly cycles the digit sprites' vertical offset, then fades and destroys
 * itself. Init picks the battle or map settings and copies them into a private ViewSetting. It
 * then lays out and scales the digit sprites and spawns the effect. Every frame, Update runs
 * UpdateRollUp and then UpdateCounter, and both read CalcSetting, so Init must run before the
 * first Update. In map mode the counter is re-anchored each frame above the first party unit.
 */
using System;
using UnityEngine;

public class UIExpCounter : UICounterDynamic
{
    public UILabel ExpLabel;

    [Serializable]
    protected class ViewSetting
    {
        /// <summary>
        /// Lifetime in seconds when Init gets fastLife false; UpdateCounter spends the last second
        /// of it fading out.
        /// </summary>
        public float TimeToLive = 2.1f;

        public float TimeToLiveFast = 1.5f;

        /// <summary>
        /// Seconds the roll lasts; UpdateRollUp counts the working copy's value down to zero.
        /// </summary>
        public float RollCount = 0.3f;

        public float NumberScale = 0.9f;

        /// <summary>
        /// Added to the first party unit's world position before that point is projected into UI
        /// space in map mode.
        /// </summary>
        public UnityEngine.Vector3 OffsetPos = UnityEngine.Vector3.zero;

        /// <summary>
        /// Copies every field, so Init fills a working copy whose RollCount can be used up without
        /// changing the serialized battle or map settings.
        /// </summary>
        public void SetData(ViewSetting origin)
        {
            this.TimeToLive = origin.TimeToLive;
            this.TimeToLiveFast = origin.TimeToLiveFast;
            this.RollCount = origin.RollCount;
            this.NumberScale = origin.NumberScale;
            this.OffsetPos = origin.OffsetPos;
        }
    }

    public enum E_TYPE
    {
        BATTLE,
        MAP,
        MAX
    }

    [UnityEngine.SerializeField]
    protected UIExpCounter.ViewSetting m_Setting_Btl;

    [UnityEngine.SerializeField]
    protected UIExpCounter.ViewSetting m_Setting_Map;

    [UnityEngine.SerializeField]
    protected UIExpCounter.ViewSetting m_ActiveSetting;

    private float CalcTimeToLife;

    /// <summary>
    /// Vertical offset given to every digit sprite during the roll; it steps from 10 down to 1, one
    /// step per frame, then wraps back to 10.
    /// </summary>
    private int CalcCount = 10;

    /// <summary>
    /// Per-instance working copy filled by Init; UpdateRollUp decrements its RollCount.
    /// </summary>
    private UIExpCounter.ViewSetting CalcSetting;

    private UIExpCounter.E_TYPE m_Type;
    private Effect m_Effect;

    /// <summary>
    /// Any type other than MAP, including MAX, uses the battle settings.
    /// </summary>
    public new void Init(int exp, bool fastLife, UIExpCounter.E_TYPE type = UIExpCounter.E_TYPE.BATTLE)
    {
        if (this.CalcSetting == null) {
            this.CalcSetting = new ViewSetting();
        }
        this.m_Type = type;
        switch (type) {
        case UIExpCounter.E_TYPE.BATTLE:
            this.CalcSetting.SetData(this.m_Setting_Btl);
            break;
        case UIExpCounter.E_TYPE.MAP:
            this.CalcSetting.SetData(this.m_Setting_Map);
            if (this.m_Type == UIExpCounter.E_TYPE.MAP) {
                // Projects the anchor through the main camera to screen space, then back through
                // the UI camera into UI world space, with z forced to 5; UpdateCounter repeats
                // this every frame.
                UnityEngine.Vector3 tform = Party.PartyUnit[0].transform.position;
                tform += this.CalcSetting.OffsetPos;
                UnityEngine.Vector3 pos = Singleton<FieldObjectManager>.Instance.m_CameraMain.WorldToScreenPoint(tform);
                UnityEngine.Vector3 pos2 = Singleton<FieldObjectManager>.Instance.m_CameraUI.ScreenToWorldPoint(pos);
                pos2.z = 5f;
                this.transform.position = pos2;
            }

            break;
        default:
            this.CalcSetting.SetData(this.m_Setting_Btl);
            break;
        }
        this.ObjectName = "Prefab/UI/DamageNumber";
        this.Counter = exp;
        this.ExpLabel.text = GameText.Get("BATTLE_UI_EXP");
        base.CalculationFigure();

        this.SetScale(this.CalcSetting.NumberScale);

        // UpdateCounter later uses alpha = min(remaining, 1), so with TimeToLive 2.1 the number
        // stays opaque for 1.1 s and fades over the final second.
        if (fastLife) {
            this.CalcTimeToLife = this.CalcSetting.TimeToLiveFast;
        } else {
            this.CalcTimeToLife = this.CalcSetting.TimeToLive;
        }
        base.UpdateSprite();
        // Runs after UpdateSprite and shifts every digit left by the label's width.
        this.SpriteSetPositon();

        int count = this.Sprites.Count;
        Vector2 vector = this.ExpLabel.relativeSize * this.ExpLabel.cachedTransform.localScale.x;
        // The effect anchor is the middle digit (index 2 of 5, or 1 of 3), moved right by half the
        // label width times this object's x scale, with z reduced by 0.1.
        Vector3 vector2 = this.Sprites[count / 2].transform.position;
        vector2.x += vector.x * 0.5f * base.transform.localScale.x;
        vector2.z -= 0.1f;
        if(type == UIExpCounter.E_TYPE.MAP) {
            // If Init runs again on the same object in map mode, the new ball effect spawns where
            // the previous one is.
            if(this.m_Effect != null) {
                vector2 = this.m_Effect.transform.position;
            }

            m_Effect = Singleton<ParticleManager>.Instance.CreateAutoDestroyParticle(EffectData.EffectID.GET_EXPBALL, vector2, false);
            // Parenting makes the effect move with the counter while it tracks the party unit.
            m_Effect.transform.parent = base.transform;
        } else {
            Singleton<ParticleManager>.Instance.CreateAutoDestroyParticle(EffectData.EffectID.GET_EXP, vector2, false);
        }
    }

    private void Destroy()
    {
        if (this.CalcSetting != null) {
            this.CalcSetting = null;
        }
    }

    private void Update()
    {
        this.UpdateRollUp();
        this.UpdateCounter();
    }

    public new void UpdateCounter()
    {
        // The countdown and alpha update stop once the lifetime is used up; the label is faded
        // together with the digits.
        if (this.CalcTimeToLife > 0f) {
            this.CalcTimeToLife -= UnityEngine.Time.deltaTime;
            float alpha = Mathf.Min(this.CalcTimeToLife, 1f);
            this.Sprites.ForEach(delegate(UIAlignedSprite sprite)
            {
                UnityEngine.Color color = sprite.color;
                color.a = alpha;
                sprite.color = color;
            });
            if (this.ExpLabel != null) {
                UnityEngine.Color color = this.ExpLabel.color;
                color.a = alpha;
                this.ExpLabel.color = color;
            }
        }

        if (this.m_Type == UIExpCounter.E_TYPE.MAP) {
            UnityEngine.Vector3 tform = Party.PartyUnit[0].transform.position;
            tform += this.CalcSetting.OffsetPos;
            UnityEngine.Vector3 pos = Singleton<FieldObjectManager>.Instance.m_CameraMain.WorldToScreenPoint(tform);
            UnityEngine.Vector3 pos2 = Singleton<FieldObjectManager>.Instance.m_CameraUI.ScreenToWorldPoint(pos);
            pos2.z = 5f;
            this.transform.position = pos2;
        }

        // Checked after the fade and reposition steps, so the final frame is still updated before
        // the object is destroyed.
        if (this.CalcTimeToLife <= 0f) {
            UnityEngine.Object.Destroy(base.gameObject);
        }
    }

    private void UpdateRollUp()
    {
        // Runs only while the working RollCount is positive; 0.3 s at 60 fps is about 18 frames.
        if (this.CalcSetting.RollCount > 0f) {
            for (int i = 0; i < this.Sprites.Count; i++) {
                if (this.Sprites[i] != null) {
                    this.Sprites[i].Offset = new UnityEngine.Vector2(0f, (float)this.CalcCount);
                }
            }
            this.CalcCount--;
            if (this.CalcCount <= 0) {
                this.CalcCount = 10;
            }
            this.CalcSetting.RollCount -= UnityEngine.Time.deltaTime;
            // On the frame RollCount crosses zero, the sprites are marked dirty and rebuilt once;
            // after that the guard above skips this block.
            if (this.CalcSetting.RollCount <= 0f) {
                base.SetDirty();
                base.UpdateSprite();
            }
        }
    }

    public void SetScale(float scale)
    {
        for (int i = 0; i < this.Sprites.Count; i++) {
            this.Sprites[i].transform.localScale = new UnityEngine.Vector3(scale, scale, scale);
        }
        // Centering is called only after every sprite has its new scale.
        base.Centering();
    }

    public void SpriteSetPositon()
    {
        // Label width in scaled units: relativeSize times the label's own x scale.
        Vector2 vector = this.ExpLabel.relativeSize * this.ExpLabel.cachedTransform.localScale.x;
        int count = this.Sprites.Count;
        for (int i = 0; i < count; i++) {
            UnityEngine.Vector3 localPosition = this.Sprites[i].gameObject.transform.localPosition;
            localPosition.x -= vector.x;
            this.Sprites[i].gameObject.transform.localPosition = localPosition;
        }
    }
}
