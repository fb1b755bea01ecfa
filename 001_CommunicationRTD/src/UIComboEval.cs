/*
 * Picks one of three evaluation sprites from a combo count. It then scales the sprite to its
 * entry's outer size in the atlas, so entries with different padding draw at the same pixel scale.
 */
using UnityEngine;

public class UIComboEval : QuestUISimple
{
	//--------------------------------------------------------------
	#region member params

	[SerializeField]
	private UISprite	m_EvalSprt;

	/// <summary>
	/// Taken from the sprite on its first change and reused afterwards.
	/// </summary>
	private UIAtlas		m_Atlas = null;

	//--------------------------------------------------------------
	// スプライト

	private static readonly string[]	SPRITE_TABLE =
	{
		"evaluation_01",
		"evaluation_02",
		"evaluation_03",
	};

	#endregion // member params


	//--------------------------------------------------------------
	#region protected methods

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();
	}

	protected override void OnDestroy()
	{
		m_Atlas		= null;
		m_EvalSprt	= null;
		base.OnDestroy();
	}
	
	#endregion // protected methods


	//--------------------------------------------------------------
	#region public methods

	public void SetComboNum( int comboNum )
	{

		if( m_EvalSprt != null ){

			string	spriteName = string.Empty;

			// スプライトの差し替えと拡大率の変更
			if( comboNum >= 7 ){

				spriteName	= SPRITE_TABLE[2];

			}else if( comboNum >= 5 ){

				spriteName	= SPRITE_TABLE[1];

			}else{

				spriteName	= SPRITE_TABLE[0];

			}

				// The sprite is swapped and rescaled only when the name changes. If the sprite's
				// starting name already matches the chosen name, no rescale is ever applied.
				if( m_EvalSprt.spriteName.CompareTo( spriteName ) != 0 ){

					if( m_Atlas == null ){

						m_Atlas = m_EvalSprt.atlas;

					}

					// スプライトの差し替え
					m_EvalSprt.spriteName = spriteName;

					// スプライトの指定パディングにより、UVサイズ変更が入るので
					// 同じスケールになるように 等倍で拡大する。
					UIAtlas.Sprite	atlasSprt = m_Atlas.GetSprite( spriteName );
					float	sprtWidth = atlasSprt.outer.width;
					float	sprtHeight = atlasSprt.outer.height;

					// Scale equals the entry's outer width and height in atlas units, with z kept
					// at 1.
					m_EvalSprt.transform.localScale = new Vector3( sprtWidth, sprtHeight, 1.0f );

				}

		}

	}
	
	#endregion // public methods

}
