/*
 * Lookup tables for map icons and banners: each table entry pairs an atlas index with a sprite
 * name, and that index selects one of the five atlas names in the array declared just before the
 * table. IconTable has 64 entries and BannerTable has 60. Their orders match only up to position
 * 30, so the same position does not give the same suffix in both. All data is static and built
 * when the class loads; only the array references are readonly, so entries can still be replaced
 * or edited at runtime.
 */
using UnityEngine;
public class MapAtlasData
{
	/// <summary>
	/// Icon atlas names; an atlasIndex of 0 to 4 in IconTable picks one of these, so 0 gives
	/// MapIcon_001.
	/// </summary>
	public readonly static string[] IconAtlas = new string[]
	{
		"MapIcon_001",
		"MapIcon_002",
		"MapIcon_003",
		"MapIcon_004",
		"MapIcon_005",
	};
	/// <summary>
	/// Entries are grouped by atlas in ascending order: positions 0 to 15 use atlas 0, 16 to 32
	/// atlas 1, 33 to 48 atlas 2, 49 to 61 atlas 3 and 62 to 63 atlas 4. Example: IconTable[16] is
	/// (1, areaicon_ev_sakura), so that sprite pairs with IconAtlas[1], MapIcon_002. Inserting an
	/// entry shifts every later position.
	/// </summary>
	public readonly static SpriteParam[] IconTable = new SpriteParam[]
	{
		new SpriteParam(0, "areaicon_field"),
		new SpriteParam(0, "areaicon_beach"),
		new SpriteParam(0, "areaicon_highland"),
		new SpriteParam(0, "areaicon_mountain"),
		new SpriteParam(0, "areaicon_desert"),
		new SpriteParam(0, "areaicon_snow"),
		new SpriteParam(0, "areaicon_volcano"),
		new SpriteParam(0, "areaicon_cavern"),
		new SpriteParam(0, "areaicon_dungeon"),
		new SpriteParam(0, "areaicon_field_mono"),
		new SpriteParam(0, "areaicon_mountain_mono"),
		new SpriteParam(0, "areaicon_desert_mono"),
		new SpriteParam(0, "areaicon_snow_mono"),
		new SpriteParam(0, "areaicon_volcano_mono"),
		new SpriteParam(0, "areaicon_cavern_mono"),
		new SpriteParam(0, "areaicon_dungeon_mono"),
		new SpriteParam(1, "areaicon_ev_sakura"),
		new SpriteParam(1, "areaicon_akukan"),
		new SpriteParam(1, "areaicon_iseki"),
		new SpriteParam(1, "areaicon_tower"),
		new SpriteParam(1, "areaicon_mind"),
		new SpriteParam(1, "areaicon_wanokuni"),
		new SpriteParam(1, "areaicon_sea"),
		new SpriteParam(1, "areaicon_empire"),
		new SpriteParam(1, "areaicon_grave"),
		new SpriteParam(1, "areaicon_sen"),
		new SpriteParam(1, "areaicon_sky"),
		new SpriteParam(1, "areaicon_akb"),
		new SpriteParam(1, "areaicon_bd"),
		new SpriteParam(1, "areaicon_flame"),
		new SpriteParam(1, "areaicon_ice"),
		new SpriteParam(1, "areaicon_sr"),
		new SpriteParam(1, "areaicon_light"),
		new SpriteParam(2, "areaicon_abyss"),
		new SpriteParam(2, "areaicon_blank"),
		new SpriteParam(2, "areaicon_ruinfield"),
		new SpriteParam(2, "areaicon_forest"),
		new SpriteParam(2, "areaicon_bastion"),
		new SpriteParam(2, "areaicon_mso"),
		new SpriteParam(2, "areaicon_library"),
		new SpriteParam(2, "areaicon_bourg"),
		new SpriteParam(2, "areaicon_treasure"),
		new SpriteParam(2, "areaicon_seaunder"),
		new SpriteParam(2, "areaicon_ro"),
		new SpriteParam(2, "areaicon_ruinfactory"),
		new SpriteParam(2, "areaicon_field2"),
		new SpriteParam(2, "areaicon_mountain2"),
		new SpriteParam(2, "areaicon_ship"),
		new SpriteParam(2, "areaicon_bourg2"),
		new SpriteParam(3, "areaicon_black"),
		new SpriteParam(3, "areaicon_collapse"),
		new SpriteParam(3, "areaicon_starfield"),
		new SpriteParam(3, "areaicon_village"),
		new SpriteParam(3, "areaicon_castle"),
		new SpriteParam(3, "areaicon_next"),
		new SpriteParam(3, "areaicon_return"),
		new SpriteParam(3, "areaicon_1stevildoers"),
		new SpriteParam(3, "areaicon_construction"),
		new SpriteParam(3, "areaicon_dvg"),
		new SpriteParam(3, "areaicon_wtree"),
		new SpriteParam(3, "areaicon_nod"),
		new SpriteParam(3, "areaicon_sanrio"),
		new SpriteParam(4, "areaicon_special"),
		new SpriteParam(4, "areaicon_event"),
	};
	
	/// <summary>
	/// Banner atlas names, chosen by BannerTable's atlasIndex in the same way IconAtlas is chosen
	/// by IconTable.
	/// </summary>
	public readonly static string[] BannerAtlas = new string[]
	{
		"MapBanner_001",
		"MapBanner_002",
		"MapBanner_003",
		"MapBanner_004",
		"MapBanner_005",
	};
	/// <summary>
	/// Positions 0 to 17 use atlas 0, 18 to 35 atlas 1, 36 to 53 atlas 2, 54 to 58 atlas 3 and 59
	/// atlas 4. banner_event appears twice, at 32 with atlas 1 and at 54 with atlas 3, so the
	/// sprite name alone does not identify one entry.
	/// </summary>
	public readonly static SpriteParam[] BannerTable = new SpriteParam[]
	{
		new SpriteParam(0, "banner_field"),
		new SpriteParam(0, "banner_beach"),
		new SpriteParam(0, "banner_highland"),
		new SpriteParam(0, "banner_mountain"),
		new SpriteParam(0, "banner_desert"),
		new SpriteParam(0, "banner_snow"),
		new SpriteParam(0, "banner_volcano"),
		new SpriteParam(0, "banner_cavern"),
		new SpriteParam(0, "banner_dungeon"),
		new SpriteParam(0, "banner_field_mono"),
		new SpriteParam(0, "banner_mountain_mono"),
		new SpriteParam(0, "banner_desert_mono"),
		new SpriteParam(0, "banner_snow_mono"),
		new SpriteParam(0, "banner_volcano_mono"),
		new SpriteParam(0, "banner_cavern_mono"),
		new SpriteParam(0, "banner_dungeon_mono"),
		new SpriteParam(0, "banner_ev_sakura"),
		new SpriteParam(0, "banner_akukan"),
		new SpriteParam(1, "banner_iseki"),
		new SpriteParam(1, "banner_tower"),
		new SpriteParam(1, "banner_mind"),
		new SpriteParam(1, "banner_wanokuni"),
		new SpriteParam(1, "banner_sea"),
		new SpriteParam(1, "banner_empire"),
		new SpriteParam(1, "banner_grave"),
		new SpriteParam(1, "banner_sen"),
		new SpriteParam(1, "banner_sky"),
		new SpriteParam(1, "banner_akb"),
		new SpriteParam(1, "banner_bd"),
		new SpriteParam(1, "banner_flame"),
		new SpriteParam(1, "banner_ice"),
		new SpriteParam(1, "banner_setsubun"),
		new SpriteParam(1, "banner_event"),
		new SpriteParam(1, "banner_sr"),
		new SpriteParam(1, "banner_light"),
		new SpriteParam(1, "banner_abyss"),
		new SpriteParam(2, "banner_blank"),
		new SpriteParam(2, "banner_ruinfield"),
		new SpriteParam(2, "banner_forest"),
		new SpriteParam(2, "banner_bastion"),
		new SpriteParam(2, "banner_mso"),
		new SpriteParam(2, "banner_library"),
		new SpriteParam(2, "banner_bourg"),
		new SpriteParam(2, "banner_treasure"),
		new SpriteParam(2, "banner_seaunder"),
		new SpriteParam(2, "banner_ro"),
		new SpriteParam(2, "banner_ruinfactory"),
		new SpriteParam(2, "banner_field2"),
		new SpriteParam(2, "banner_mountain2"),
		new SpriteParam(2, "banner_ship"),
		new SpriteParam(2, "banner_bourg2"),
		new SpriteParam(2, "banner_black"),
		new SpriteParam(2, "banner_collapse"),
		new SpriteParam(2, "banner_starfield"),
		new SpriteParam(3, "banner_event"),
		new SpriteParam(3, "banner_dvg"),
		new SpriteParam(3, "banner_wtree"),
		new SpriteParam(3, "banner_nod"),
		new SpriteParam(3, "banner_sanrio"),
		new SpriteParam(4, "banner_special"),
	};

	/// <summary>
	/// One table entry: which atlas holds the sprite, and the sprite's name within it. The fields
	/// are public and mutable, so changing an entry changes it for every reader of the shared
	/// static table.
	/// </summary>
	public class SpriteParam
	{
		/// <summary>
		/// Position in the matching atlas-name array; the constructor does not check it against
		/// that array's length.
		/// </summary>
		public int atlasIndex;
		public string sprite;
		
		public SpriteParam(int index, string spriteName)
		{
			atlasIndex = index;
			sprite = spriteName;
		}
	}
}
