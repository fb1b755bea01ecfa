/*
 * Holds Inspector-tunable positions for damage, heal and curse displays in normal and last-battle
 * variants, forwards fades to a UIFadeInOut, and maps world positions into the UI camera's space.
 */
using UnityEngine;

public class UIManager : Singleton<UIManager>
{
	//キャラクターダメージ表示位置
	[SerializeField] private Vector3 m_Pos_UnitDmg_Normal = new Vector3(-0.5f,0.6f,0.0f);
	/// <summary>
	/// The last-battle fields without an initializer stay at the zero vector unless set in the
	/// Inspector.
	/// </summary>
	[SerializeField] private Vector3 m_Pos_UnitDmg_LastBattle;
	//回復パネルの表示位置
	[SerializeField] private Vector3 m_Pos_PanelHeal_Normal = new Vector3(-0.3f,0.6f,0.0f);
	[SerializeField] private Vector3 m_Pos_PanelHeal_LastBattle;
	//回復カットインの表示位置
	[SerializeField] private Vector3 m_Pos_SkillHeal_Normal = new Vector3(0.3f,1.8f,1.0f);
	[SerializeField] private Vector3 m_Pos_SkillHeal_LastBattle;
	//カース表示位置
	[SerializeField] private Vector3 m_Pos_Curse_Normal = new Vector3(-0.3f,1.0f,-0.2f);
	[SerializeField] private Vector3 m_Pos_Curse_LastBattle = new Vector3(0.7f,1.0f,-0.3f);

	[SerializeField] private Vector3 m_OffsetEnemyTotalDamage = new Vector3(0.2f, -0.03f, 0.5f);

	public Vector3 pos_UnitDmg_Normal{get{return m_Pos_UnitDmg_Normal;}}
	public Vector3 pos_UnitDmg_LastBattle{get{return m_Pos_UnitDmg_LastBattle;}}
	
	public Vector3 pos_PanelHeal_Normal{get{return m_Pos_PanelHeal_Normal;}}
	public Vector3 pos_PanelHeal_LastBattle{get{return m_Pos_PanelHeal_LastBattle;}}
	
	public Vector3 pos_SkillHeal_Normal{get{return m_Pos_SkillHeal_Normal;}}
	public Vector3 pos_SkillHeal_LastBattle{get{return m_Pos_SkillHeal_LastBattle;}}

	public Vector3 pos_Curse_Normal{get{return m_Pos_Curse_Normal;}}
	public Vector3 pos_Curse_LastBattle{get{return m_Pos_Curse_LastBattle;}}

	public Vector3 offsetEnemyTotalDamage{get{return m_OffsetEnemyTotalDamage;}}



    public Camera UICamera;
	public UIFadeInOut FadeInOut;
	
	public void FadeIn(float time)
	{
		FadeInOut.FadeIn(time);
	}
	public void FadeOut(float time)
	{
		FadeInOut.FadeOut(time);
	}

	public void AddObject(GameObject obj)
	{
		// Setting transform.parent keeps the object's world position while moving it under this
		// manager.
		obj.transform.parent = this.gameObject.transform;
	}

    /// <summary>
    /// Takes the main camera's 0 to 1 viewport position, shifts it to centre on zero, drops depth
    /// and adds the UI camera's position; a point at screen centre maps exactly to the UI camera
    /// position.
    /// </summary>
    public Vector3 WorldToUIWorld(Vector3 wpos)
    {
        Vector3 pos = Camera.main.WorldToViewportPoint(wpos);
        pos += new Vector3(-0.5f, -0.5f, 0.0f);
        pos.z = 0.0f;
        pos = pos + this.UICamera.transform.position;
        return pos;
    }
}
