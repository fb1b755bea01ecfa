/*
 * Sets this object's local position once in Awake, using the iPhone 5 position when SystemUtility
 * reports that display and the default otherwise, and then disables the component.
 */
using UnityEngine;

/// <summary>
/// プラットフォーム依存の差を吸収する(画面解像度の差など)
/// </summary>
public class UIPlatformAdjust : MonoBehaviour {

	[System.Serializable]
	class AdjustParam
	{
		public Vector3 pos;
	};

	[SerializeField]
	AdjustParam m_Default = new AdjustParam();
	[SerializeField]
	AdjustParam m_iPhone5 = new AdjustParam();

	void Awake()
	{
		if(SystemUtility.is_iPhone5_Display()) {
			transform.localPosition = m_iPhone5.pos;
		}else{
			transform.localPosition = m_Default.pos;
		}
		this.enabled = false;
	}
}
