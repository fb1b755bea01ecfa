/// <summary>
/// Plain integer fields: a three-part version, an enable value and a four-part app version, with no
/// logic.
/// </summary>
public class SaveGameRestoreHeader
{
	public int m_Version0;
	public int m_Version1;
	public int m_Version2;
	public int m_Enable;
	public int m_AppVersion0;
	public int m_AppVersion1;
	public int m_AppVersion2;
	public int m_AppVersion3;
}
