/*
 * Unity component storing a sort number and hide flag for each of four locales; every accessor
 * reads or writes only the EN option.
 */
using UnityEngine;
using System;

public class UIGridSortOption : MonoBehaviour
{
	[System.Serializable]
	public class Option {
		public	int		number;
		public	bool	hide;
	}

	/// <summary>
	/// Serialized with the object but not drawn in the default inspector.
	/// </summary>
	[SerializeField, HideInInspector]
	public Option m_OptionJP;
	[SerializeField, HideInInspector]
	public Option m_OptionEN;
	[SerializeField, HideInInspector]
	public Option m_OptionKR;
	[SerializeField, HideInInspector]
	public Option m_OptionTW;

	public bool IsView() {
		return !m_OptionEN.hide;
	}

	public int GetNumber() {
		return m_OptionEN.number;
	}

	public void SetNumber( int num ) {
		m_OptionEN.number = num;
	}
}
