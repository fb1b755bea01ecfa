/*
 * Flick-paged collection screen built on the same paging base as the help panel. InitYTHelp works
 * out the page count from the collection master table, starts paging and builds the page indicator
 * row. FocusPageUpdate asks the UIYTLibraryPage in the focused slot, and in its two ring
 * neighbours, to lay out the entries for their page indexes. The indicator row is cloned from
 * m_OriginalPageUI and rebuilt only when the page count changes.
 */
using UnityEngine;

public class UIFlickPanelYTLibrary : UIFlickPanelBase
{
    [SerializeField] GameObject m_OriginalPageUI;
    GameObject[] m_PageUIList;
    [SerializeField] GameObject m_PageSelectUI;
    [SerializeField] float m_PageUIInterval;

    /// <summary>
    /// Indexed by the same slot numbers as m_Page.
    /// </summary>
    [SerializeField] UIYTLibraryPage[] m_LibPageUI;

    /// <summary>
    /// Indicator i is placed at interval × (i − (PageNum − 1) / 2), which centres the row, and the
    /// selector moves to PageID. When the count changes, the clones are destroyed, the original is
    /// kept as index 0, and the row is rebuilt.
    /// </summary>
    void SetPageUI(int PageID, int PageNum)
    {
        if (m_PageUIList == null || m_PageUIList.Length != PageNum)
        {
            if (m_PageUIList != null)
            {
                for (int i = 0; i < m_PageUIList.Length; i++)
                {
                    if (m_PageUIList[i] != m_OriginalPageUI)
                    {
                        GameObject.Destroy(m_PageUIList[i]);
                    }
                    m_PageUIList[i] = null;
                }
                m_PageUIList = null;
            }

            m_PageUIList = new GameObject[PageNum];
            m_PageUIList[0] = m_OriginalPageUI;

            for (int i = 1; i < PageNum; i++)
            {
                GameObject InstanceObject = (GameObject)GameObject.Instantiate(m_OriginalPageUI, Vector3.zero, Quaternion.identity);
                InstanceObject.transform.parent = m_OriginalPageUI.transform.parent;
                InstanceObject.transform.localPosition = Vector3.zero;
                InstanceObject.transform.localScale = m_OriginalPageUI.transform.localScale;
                m_PageUIList[i] = InstanceObject;
            }

            //座標設定
            for (int i = 0; i < PageNum; i++)
            {
                Vector3 Position = m_PageUIList[i].transform.localPosition;
                Position.x = (m_PageUIInterval * -0.5f * (PageNum - 1)) + (m_PageUIInterval * i);
                m_PageUIList[i].transform.localPosition = Position;

                //PageIDはHelpPageの初期ページ
                if (i == PageID)
                {
                    Vector3 SelectUIPosition = m_PageSelectUI.transform.localPosition;
                    SelectUIPosition.x = Position.x;
                    m_PageSelectUI.transform.localPosition = SelectUIPosition;
                }
            }
        }
        else
        {
            //座標設定
            Vector3 Position = m_PageSelectUI.transform.localPosition;
            Position.x = (m_PageUIInterval * -0.5f * (PageNum - 1)) + (m_PageUIInterval * PageID);
            m_PageSelectUI.transform.localPosition = Position;
        }
    }

    public void InitYTHelp()
    {
        Init();
        // Rounds up: 25 entries at 12 per page gives 2 with remainder 1, so there are 3 pages.
        m_PageMax = ClientData.m_SpiritsCollectionMaster.Length / GlobalDefines.YorishiroCollection_UsePagingCount;
        if ((ClientData.m_SpiritsCollectionMaster.Length % GlobalDefines.YorishiroCollection_UsePagingCount) != 0)
        {
            m_PageMax++;
        }

        PageIN(m_PageIndex, m_PageMax);
        // The focused page stays hidden until InitYTHelpNextStep shows it.
        m_Page[m_FocusPageID].SetActive(false);

        SetPageUI(m_PageIndex, m_PageMax);
    }
    public void FinishYTHelp()
    {
        PageOUT();
    }
    
    public void InitYTHelpNextStep()
    {
        m_Page[m_FocusPageID].SetActive(true);
    }
    /// <summary>
    /// Destroys the clones and drops the list so the next SetPageUI rebuilds the row from the
    /// original.
    /// </summary>
    public void InitPageUI()
    {
        if (m_PageUIList != null)
        {
            for (int i = 0; i < m_PageUIList.Length; i++)
            {
                if (m_PageUIList[i] != m_OriginalPageUI)
                {
                    GameObject.Destroy(m_PageUIList[i]);
                }
                m_PageUIList[i] = null;
            }
            m_PageUIList = null;
        }
    }
	
	public override void FocusPageUpdate ()
	{
        m_LibPageUI[m_FocusPageID].SetUnitData(m_PageIndex);

        // The previous slot wraps to the last slot, and the next slot wraps through the modulo.
        // Neighbours outside the page range are left unchanged.
        if (m_PageIndex > 0)
        {
            int PrevIndex = m_FocusPageID - 1;
            if (PrevIndex < 0) { PrevIndex = m_Page.Length - 1; }

            m_LibPageUI[PrevIndex].SetUnitData(m_PageIndex - 1);
        }

        if (m_PageIndex < m_PageMax - 1)
        {
            int NextIndex = m_FocusPageID + 1;
            NextIndex %= m_Page.Length;

            m_LibPageUI[NextIndex].SetUnitData(m_PageIndex + 1);
        }

        SetPageUI(m_PageIndex, m_PageMax);
	}
}
