/*
 * Drives one result-screen slot for a dropped unit. SetUp shows a book for the drop at index, or
 * hides both views when there is none, and OpenBook swaps the book for the unit icon. OpenCheck
 * reapplies whichever view mb_Open records.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Result
{
	[Serializable]
	public class GetUnitIcon {
		[SerializeField] public bool mb_Open = false;
		[SerializeField] public BookObj m_Book = null;
		[SerializeField] public UnitPanel m_Icon = null;
		
		[SerializeField] public ParticleSystem m_NewGetEffect = null;
		[SerializeField] public ParticleSystem m_OldGetEffect = null;
		
		public void SetUp( int index, List<ClientData.DropBooks> dropBooks)
		{
            if (dropBooks != null) 
            {
				// An index past the list end hides both the book and the icon, so unused slots
				// stay blank.
				if( index < dropBooks.Count )
				{
					MasterDataRTD.UnitData unitData = new MasterDataRTD.UnitData();
					
					//方向性据と戦闘後の図鑑でレベルが変わっているので
                    int id = dropBooks[index].id;
	                int lv = dropBooks[index].level;
                    unitData.SetLevelData( id, lv );

					m_Icon.Setup( unitData, 0, false, false, false, UnitPanel.FUNC.NONE );
					// The icon stays hidden until OpenBook reveals it.
					m_Icon.gameObject.SetActiveRecursively( false );

					mb_Open = false;
					
					m_Book.SetUnitData( unitData.master );
					m_Book.isVisible = true;
				} 
				else 
				{
					m_Icon.gameObject.SetActiveRecursively( false );
					m_Book.isVisible = false;
					mb_Open = false;
				}
			}
			else 
			{
				// Unlike the other branches, a null list leaves mb_Open as it was.
				m_Icon.gameObject.SetActiveRecursively( false );
				m_Book.isVisible = false;
			}
		}
		
		public void OpenBook()
		{
			mb_Open = true;
			m_Icon.gameObject.SetActiveRecursively( true );
			m_Book.isVisible = false;
		}
		
		public void OpenCheck()
		{
			if( mb_Open )
			{
				m_Book.isVisible = false;
				m_Icon.gameObject.SetActiveRecursively( true );
			}
			else
			{
				m_Book.isVisible = true;
				m_Icon.gameObject.SetActiveRecursively( false );
			}
		}
	}
}
