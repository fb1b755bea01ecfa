/*
 * Flick-paged help screen whose page slots in m_Page are reused as a ring. FocusPageUpdate fills
 * the focused slot and its neighbours with the texture and text for the current page index and the
 * pages next to it. Each texture is loaded from Resources on first use and wrapped in a per-page
 * material, kept in m_ShowHelpMaterials until OnDestroy releases it. A row of page indicators is
 * cloned from m_OriginalPageUI and centred, and a selector moves to the current page. InitYTHelp
 * sets up paging with the focused page hidden, and InitYTHelpNextStep then shows it.
 */
using UnityEngine;

public class UIFlickPanelYTHelp : UIFlickPanelBase
{
	[SerializeField] int MAX_PAGE;
	Material[] m_ShowHelpMaterials;
	[SerializeField] string[] m_ShowHelpTextureNames;
	[SerializeField] string[] m_ShowHelpKey;
	
    [SerializeField] GameObject m_OriginalPageUI;

    GameObject[] m_PageUIList;
    [SerializeField] GameObject m_PageSelectUI;
    [SerializeField] float m_PageUIInterval;

    /// <summary>
    /// PageID is the content page and FocusPageID is the slot in m_Page that displays it. A
    /// material is built once per page, and only if a texture name exists for that page; the text
    /// is set whenever a key is present.
    /// </summary>
    void SetShowData(int PageID, int FocusPageID)
	{
		/* マテリアルの情報がない  */
		if(m_ShowHelpMaterials == null)
		{
			// Sized by MAX_PAGE, so PageID must stay below MAX_PAGE.
			m_ShowHelpMaterials = new Material[MAX_PAGE];
		}
		
		/* 読み込んだマテリアルの情報がない  */
		if(m_ShowHelpMaterials[PageID] == null)
		{
			/* 読み込んでマテリアルを作る  */
			if(m_ShowHelpTextureNames.Length > PageID)
			{
				string path = "YoriTree/UI/" + m_ShowHelpTextureNames[PageID];
				
				var texture = Resources.Load(path, typeof(Texture2D)) as Texture2D;
				m_ShowHelpMaterials[PageID] = new Material(Shader.Find("Unlit/Transparent Colored"));
	            m_ShowHelpMaterials[PageID].mainTexture = texture;
			}
		}
		
		/* 表示するテクスチャさんを更新する  */
		if(m_ShowHelpMaterials[PageID] != null)
		{
			UITexture tex = m_Page[FocusPageID].GetComponentInChildren<UITexture>();
			if(tex != null)
			{
				// Skipped when the material is already assigned, so refocusing the same page does
				// not reassign it.
				if(tex.material != m_ShowHelpMaterials[PageID])
				{
					tex.material = m_ShowHelpMaterials[PageID];
				}
			}
		}
		
		/* 表示する文章を更新する  */
		if(m_ShowHelpKey[PageID] != null)
		{
			UILabel lbl = m_Page[FocusPageID].GetComponentInChildren<UILabel>();
			if(lbl != null)
			{
				lbl.text = GameText.Get(m_ShowHelpKey[PageID]);
			}
		}
	}


    /// <summary>
    /// Rebuilds the indicator row when there is none or the page count has changed; otherwise it
    /// only moves the selector. Indicator i sits at interval × (i − (PageNum − 1) / 2). With an
    /// interval of 20 and 3 pages, the indicators sit at −20, 0 and 20.
    /// </summary>
    void SetPageUI(int PageID, int PageNum)
    {
        if (m_PageUIList == null || m_PageUIList.Length != PageNum)
        {
            if (m_PageUIList != null)
            {
                for (int i = 0; i < m_PageUIList.Length; i++)
                {
                    // The original is kept and only the clones are destroyed, because the original
                    // is reused as index 0 of the next row.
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
                // Clones take the original's parent and scale so they line up with it.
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

    /// <summary>
    /// Destroys each created material and the texture assigned to it, clearing the references
    /// before each Destroy call.
    /// </summary>
    void OnDestroy()
    {
		if(m_ShowHelpMaterials == null)
		{
			return;
		}
		
		for(int i = 0;i < m_ShowHelpMaterials.Length;i++)
		{
			if(m_ShowHelpMaterials[i] != null)
			{
				if(m_ShowHelpMaterials[i].mainTexture != null)
				{
					var tex = m_ShowHelpMaterials[i].mainTexture;
					m_ShowHelpMaterials[i].mainTexture = null;
					Destroy(tex);
				}
				var mat = m_ShowHelpMaterials[i];
				m_ShowHelpMaterials[i] = null;
				Destroy(mat);
			}
		}
		m_ShowHelpMaterials = null;
    }

    public void InitYTHelp()
    {
        Init();
        PageIN(0, MAX_PAGE);

        // The focused page stays hidden until InitYTHelpNextStep turns it on.
        m_Page[m_FocusPageID].SetActive(false);

        SetPageUI(0, MAX_PAGE);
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
    /// Destroying the clones and dropping the list makes the next SetPageUI call rebuild the row.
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

    public override void FocusPageUpdate()
    {
		SetShowData(m_PageIndex, m_FocusPageID);

        // Neighbour slots wrap around the ring. With 3 slots, focus 0 and page index 4, slot 2
        // gets page 3 and slot 1 gets page 5. Neighbours outside 0 to m_PageMax − 1 are not
        // filled.
        if (m_PageIndex > 0)
        {
            int prevIndex = m_FocusPageID - 1;
            if (prevIndex < 0)
            {
                prevIndex = m_Page.Length - 1;
            }
			SetShowData(m_PageIndex - 1, prevIndex);
        }

        if (m_PageIndex < m_PageMax - 1)
        {
            int nextIndex = m_FocusPageID + 1;
            nextIndex %= m_Page.Length;
			SetShowData(m_PageIndex + 1, nextIndex);
        }

        SetPageUI(m_PageIndex, MAX_PAGE);
    }
}
