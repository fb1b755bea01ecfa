/// <summary>
/// Five boolean setting flags for BGM, SE, date/time, display and tutorial, all set to true by the
/// constructor.
/// </summary>
public class SaveYorishiroTree
{
	public bool m_YTBGM;
	public bool m_YTSE;
	public bool m_YTDateTime;
	public bool m_YTDisplay;
	public bool m_YTTutorial;

	public SaveYorishiroTree()
	{
		m_YTBGM = true;
		m_YTSE = true;
		m_YTDateTime = true;
		m_YTDisplay = true;
		m_YTTutorial = true;
	}
}
