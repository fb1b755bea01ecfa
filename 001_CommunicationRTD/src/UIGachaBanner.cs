/*
 * Shows a banner texture and resizes the attached BoxCollider, the texture's scale and the banner
 * UI's x position to its aspect ratio. The default texture uses the size stored by
 * SetDefaultBannerInfo, which must run before SetDefaultTexture.
 */
using UnityEngine;

public class UIGachaBanner : MonoBehaviour
{
	public UITexture m_GachaBanner;
	private Texture2D m_DefaultTexture;
	private Vector2 m_DefaultBannerSize;
	public GameObject m_BannerUI;

	public void SetDefaultBannerInfo( Texture2D defaultTex, Vector2 defaultSize )
	{
		m_DefaultTexture = defaultTex;
		m_DefaultBannerSize = defaultSize;
	}

	public void SetDefaultTexture()
	{
		SetBannerTexture( m_DefaultTexture );
	}

	public void SetBannerTexture( Texture2D tex )
	{
		if( m_GachaBanner.mainTexture.Equals( tex ) )
		{
			return;
		}

		if( m_GachaBanner.mainTexture != m_DefaultTexture )
		{
			m_GachaBanner.mainTexture = null;
		}

		m_GachaBanner.mainTexture = tex;

		float aspect = 0f;
		if( m_DefaultTexture == tex )
		{
			aspect = m_DefaultBannerSize.x / m_DefaultBannerSize.y;
		}
		else
		{
			// texelSize is 1/width by 1/height, so y/x is width/height; e.g. a 512x128 texture
			// gives 4, and a collider height of 100 becomes width 400.
			aspect = tex.texelSize.y / tex.texelSize.x;
		}
		BoxCollider col = GetComponent<BoxCollider>();
		Vector3 colSize = col.size;
		colSize.x = colSize.y * aspect;
		col.size = colSize;
		m_GachaBanner.transform.localScale = colSize;

		float anchorX = colSize.x * 0.5f;
		Vector3 pos = m_BannerUI.transform.localPosition;
		// The banner UI is shifted left by half the new width, e.g. width 400 puts it at x = -200.
		pos.x = -anchorX;
		m_BannerUI.transform.localPosition = pos;
	}
}
