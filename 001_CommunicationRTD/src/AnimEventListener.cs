/*
 * Lets an animation event call methods on other objects: CallFunction sends each listed method
 * name to the object at the same index.
 */
using UnityEngine;

/// <summary>
/// アニメーションから呼び出されるイベントリスナークラス
/// </summary>
public class AnimEventListener : MonoBehaviour {

	[SerializeField]
	private GameObject[] m_TargetObjs;

	[SerializeField]
	private string[] m_TargetMethods;

	void Awake() {
	}

	/// <summary>
	/// 指定されたオブジェクトの指定されたメソッドを呼び出します
	/// </summary>
	public void CallFunction() {

		//名称、引数とも一致した時のみ実行
		for(int i = 0; i < m_TargetObjs.Length; i++) {
			if ( m_TargetObjs[i] != null) {
				// Needs a method name at every object index; null objects are skipped and objects
				// without a receiver are ignored.
				m_TargetObjs[i].SendMessage( m_TargetMethods[i], SendMessageOptions.DontRequireReceiver );
			}
		}
	}

}
