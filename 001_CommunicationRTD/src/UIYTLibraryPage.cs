/*
 * Builds one page of the collection grid. SetUnitData removes the buttons cloned for the previous
 * page. Then, for each collection entry on the given page, it reuses the original button or clones
 * it and fills it with the entry and its new flag. Finally it repositions the grid.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIYTLibraryPage : MonoBehaviour
{
	[SerializeField] UIGrid m_Grid;
	[SerializeField] Transform m_OriginalButton;
	[SerializeField] GameObject m_UnitPanelCallObj;

	List<UIYTLibraryUnit> m_List;

    void Start()
    {
    }


    void Update()
    {
    }

    /// <summary>
    /// Entries are read at tableId = page × per-page count + i; with 12 per page, page 2 reads 24
    /// to 35. The loop stops at the end of the table.
    /// </summary>
    public void SetUnitData(int page)
    {
		if(m_List == null)
		{
			m_List = new List<UIYTLibraryUnit>();
		}

		/* 目印あったら削除する  */
		if(m_List != null && m_List.Count > 0)
		{
			for(int i = 0;i < m_List.Count;i++)
			{
				if(m_OriginalButton != m_List[i].transform.parent.transform)
				{
					GameObject.Destroy(m_List[i].transform.parent.gameObject);
					// Destroy takes effect later in the frame, so detaching removes the clone from
					// the parent at once, before the grid is repositioned below.
					m_List[i].transform.parent.parent = null;
				}
			}
			m_List.Clear();
		}

		Transform tform = null;
		UIYTLibraryUnit anotherP = null;
		int count = 0;
        Vector3 localPosition = Vector3.zero;
        localPosition.z = m_OriginalButton.localPosition.z;
		YorishiroTreeData data = YorishiroTreeData.GetInstance();
		
		for(int i = 0;i < GlobalDefines.YorishiroCollection_UsePagingCount;i++)
		{
			int tableId = page * GlobalDefines.YorishiroCollection_UsePagingCount + i;

			/* テーブルの終端  */
            if (tableId < 0 || tableId > data.m_SpiritsCollectionUnits.Count - 1)
			{
				break;
			}
			
			if(m_List.Count == 0)
			{
				tform = m_OriginalButton;
			}
			else
			{
                tform = (Transform)Transform.Instantiate(m_OriginalButton, Vector3.zero, Quaternion.identity);
                tform.parent = m_OriginalButton.parent;
                tform.localPosition = localPosition;
                tform.localScale = Vector3.one;
			}

            anotherP = tform.GetComponentInChildren<UIYTLibraryUnit>();

			MasterDataRTD.SpiritsCollectionMaster spMaster = data.m_SpiritsCollectionUnits[tableId];
			bool isNew = SaveDataManager.m_YorishiroNewFlag.GetBit(data.m_SpiritsCollectionUnits[tableId].g_id);
			anotherP.SetupZukan(spMaster, isNew);

			anotherP.ReadyButton(count, "Unit", m_UnitPanelCallObj, "UnitLong", m_UnitPanelCallObj);

			count++;
			// Names are zero-padded list positions such as "000" and "001".
			tform.name = string.Format("{0:000}", m_List.Count);
			m_List.Add(anotherP);
		}

		m_Grid.Reposition();
    }
}
