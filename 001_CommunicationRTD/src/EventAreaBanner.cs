using UnityEngine;

/// <summary>
/// The banner image of one event area, as EventAreaBannerManager loads it: from the local cache
/// or the server (CreateTexture, which makes a texture this banner owns), or the shared default
/// texture until then (SetTexture, not owned). Release destroys only an owned texture.
/// </summary>
public class EventAreaBanner
{
	public int m_AreaId;
	public string m_FileName;
	public string m_FullPath;
	public int m_RequestId = -1;
	public Texture2D m_Tex;

	private bool m_OwnTexture;

	/// <summary>Decodes image bytes into a new texture; bytes that do not decode leave the texture as it was.</summary>
	public void CreateTexture( byte[] bytes )
	{
		if( bytes == null || bytes.Length == 0 )
		{
			return;
		}
		// The 0x0 size is replaced by LoadImage with the decoded image's size.
		Texture2D tex = new Texture2D( 0, 0, TextureFormat.ARGB32, false, true );
		if( tex.LoadImage( bytes ) )
		{
			Release();
			m_Tex = tex;
			m_OwnTexture = true;
		}
		else
		{
			Object.Destroy( tex );
		}
	}

	public void SetTexture( Texture2D tex )
	{
		Release();
		m_Tex = tex;
		m_OwnTexture = false;
	}

	public void Release()
	{
		if( m_OwnTexture && m_Tex != null )
		{
			Object.Destroy( m_Tex );
		}
		m_Tex = null;
		m_OwnTexture = false;
	}
}
