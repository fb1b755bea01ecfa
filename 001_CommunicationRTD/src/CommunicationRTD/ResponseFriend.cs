/*
 * Friend-list reply declaring its own code and session id fields, plus a one-field accessory
 * record.
 */
using System;
namespace CommunicationRTD
{
	[Serializable]
	public class ResponseFriend
	{
		public int code;
		public String session_id;   // サーバーのセッションID
		public FriendData[] result;
	}
	
	[Serializable]
	public class FriendEquipAccessory
	{
		public int unit_id;
	}
	
	
}
