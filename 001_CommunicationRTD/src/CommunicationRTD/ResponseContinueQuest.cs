/*
 * Reply to a quest continue: only the player state after it.
 */
using System;
namespace CommunicationRTD
{
	[Serializable]
	public class ResponseContinueQuest : ResponseCommon
	{
		public ComPlayerData result;		//!< コンティニュー後のプレイヤー情報
	}
}
