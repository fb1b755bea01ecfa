using System;
namespace CommunicationRTD
{
	/// <summary>
	/// Player state after the draw, with the drawn units beside it in batches. A null entry in
	/// a batch means the draw was a hit and its units follow in the next batch.
	/// </summary>
	[Serializable]
	public class ResponseBuyGacha : ResponseCommon
	{
		public ComPlayerData result;
		public MasterDataRTD.UnitData[][] get_units;	//!< 引いたユニット

		/// <summary>
		/// One GachaGetUnitDatas per batch, the units linked to their masters and added to the
		/// player's units; null when the reply has no units.
		/// </summary>
		public void GetUnitData(out MasterDataRTD.GachaGetUnitDatas[] datas)
		{
			datas = null;
			if (get_units == null) {
				return;
			}
			datas = new MasterDataRTD.GachaGetUnitDatas[get_units.Length];
			for (int i = 0; i < get_units.Length; i++) {
				datas[i] = new MasterDataRTD.GachaGetUnitDatas();
				datas[i].m_GetUnits = get_units[i];
				if (get_units[i] == null) {
					continue;
				}
				for (int j = 0; j < get_units[i].Length; j++) {
					// Added to the player's units, as the other replies that bring units add them.
					ClientData.AddUnitData(get_units[i][j]);
				}
			}
		}
	}
}
