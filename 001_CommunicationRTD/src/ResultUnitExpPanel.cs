/*
 * Holds only Inspector-assigned references to labels, experience bars and a blinking next prompt,
 * and has no logic of its own.
 */
using UnityEngine;
using System;

[System.Serializable]
public class ResultUnitExpPanel : MonoBehaviour
{
	public	UILabel					m_KillEnemyCountLabel;	// 倒した敵数	
	public	UILabel					m_GetUnitExpLabel;		// 獲得したCPの合計値	
	public	UnitExpGrowPanel[]		m_UnitExpGrowPanels;	// キャラのExp表示用バー
	public	UILabel					m_RestUnitExpLabel;		// CPの余り
	public	GameObject				m_GoNextUI;				// 次へと促す文字
	public	Animation				m_GoNextAnime;			// 文字が点滅するアニメーション
}
