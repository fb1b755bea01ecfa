/// <summary>
/// Extra steps of the result screen (MMResult.m_Mode) outside its numbered sequence.
/// </summary>
public enum Process
{
	REDOWNLOAD_MASTER_DB = 5000,		// マスター再ダウンロード待ち
}
