/*
 * Holds a resource path for unit preview characters and a check that returns false for every
 * prefab name.
 */
using UnityEngine;

public static class AssetBundleUtil {
	public const string UNIT_PREVIEW_LOCAL_PATH = "UnitPreview/Character/";

	/// <summary>
	/// ユニットのプレビュー用プレハブがリソースフォルダに存在しているか調べる
	/// </summary>
	/// <param name="prefabName"></param>
	/// <returns></returns>
	public static bool IsExistUnitResources( string prefabName ) {
		return false;
	}
}
