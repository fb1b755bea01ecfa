/*
 * Builds unit models from asset bundles. CreateUnitObject finds the unit's bundle through
 * AssetBundleLoader, instantiates the model prefab at the given position and gives it a Character
 * filled in by SetupCharacter. It returns null at the first step that finds nothing.
 */
using UnityEngine;

/// <summary>
/// ユニットのモデルを作る
/// </summary>
public static class UnitFactory
{
	/// <summary>
	/// ユニットのアセットバンドルからモデルを作り、Character を設定して返す.
	/// アセットバンドルが読み込まれていない、またはモデルが無い場合は null
	/// </summary>
	public static Character CreateUnitObject(MasterDataRTD.UnitData unitData, Vector3 pos)
	{
		if (unitData == null || unitData.master == null)
		{
			return null;
		}

		AssetBundleLoader loader = Singleton<AssetBundleLoader>.Instance;
		if (loader == null)
		{
			return null;
		}

		// AssetBundleLoader derives the bundle id from unitData, and the id is cast to the
		// loader's DLC id.
		int bundleId = AssetBundleLoader.GetAssetBundleID(ref unitData);
		AssetBundle bundle = loader.GetAssetBundle((AssetBundleLoader.E_DLC_ID)bundleId);
		if (bundle == null)
		{
			return null;
		}

		Object prefab = bundle.Load(unitData.master.model, typeof(GameObject));
		if (prefab == null)
		{
			return null;
		}

		GameObject go = Object.Instantiate(prefab, pos, Quaternion.identity) as GameObject;
		if (go == null)
		{
			return null;
		}
		// The instance takes the master's model name instead of the "(Clone)" name Unity gives
		// copies.
		go.name = unitData.master.model;

		Character chara = go.GetComponent<Character>();
		// A prefab without a Character gets one added, so from here on the result is never null.
		if (chara == null)
		{
			chara = go.AddComponent<Character>();
		}
		SetupCharacter(chara, unitData);

		// モーションはカテゴリごとの共通データから読み込む
		if (chara.AnimeControl != null)
		{
			chara.InitMotion();
		}
		return chara;
	}

	/// <summary>
	/// ユニットのデータを Character に設定する
	/// </summary>
	public static void SetupCharacter(Character chara, MasterDataRTD.UnitData unitData)
	{
		chara.CharaData = new CharacterData();
		chara.CharaData.Init(unitData);
		// AttackColor comes from the main attribute of CharaData, so CharaData has to be
		// initialised first.
		chara.AttackColor = GlobalDefines.GetEffectAttrColor(chara.CharaData.GetMainAttribute(false));
	}

	/// <summary>
	/// 奥行き(Z)のスケールだけを設定する. 板のモデルの表示順を合わせるため
	/// </summary>
	public static void SetupUnitModelScaleZ(GameObject model, float scaleZ)
	{
		if (model == null)
		{
			return;
		}
		// Only z changes; x and y keep the model's own scale.
		Vector3 scale = model.transform.localScale;
		scale.z = scaleZ;
		model.transform.localScale = scale;
	}
}
