/*
 * Downloads the master tables through the client's download coroutine, then one quest's level
 * data, and checks the client's saved copies against what the server returns when the test asks it
 * directly with the same session. The download calls are bracketed by StartDownloadCoroutine and
 * EndDownloadCoroutine.
 */
using System.Text.Json.Nodes;
using CommunicationRTD;
using MasterDataRTD;
using Xunit;

namespace Game.Tests
{
	// The main menu's download: the master tables by their hashes, then the level data of a quest.
	public class DownloadTests
	{
		[Fact]
		public void MasterTablesAndLevelDataComeFromTheServer()
		{
			using (GameHarness h = new GameHarness())
			{
				h.NewUser();
				ComManager.StartDownloadCoroutine();
				Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.Coroutine_Download(new[] { ComManager.COMQ.MASTER }, false)));
				ComManager.EndDownloadCoroutine();
				// The quest table's last row, read only after the master download has filled
				// ClientData.
				int questId = ClientData.m_QuestMaster[ClientData.m_QuestMaster.Length - 1].id;
				ComManager.Instance.GetLevelDataMaster(questId);
				// GetLevelDataMaster only starts the request; the result is read once ComManager
				// reports the end.
				h.RunUntil(ComManager.IsEnd, "get_level_master");
				Assert.Equal(PROC_CODE.OK, ComManager.m_LastError);

				string session = h.ServerSession();
				JsonObject unitTable = (JsonObject)h.Api("get_master", new JsonObject
				{
					["get_data_list"] = new JsonArray(new JsonObject { ["type"] = (int)MASTERDB.UNIT_MASTER, ["hash"] = "0" }),
				}, session)["result"][0];
				JsonArray rows = (JsonArray)unitTable["data_list"];
				Assert.Equal(rows.Count, ClientData.m_UnitMaster.Length);
				// The client keeps the server's rows one for one, in the server's order.
				for (int i = 0; i < rows.Count; i++) Assert.Equal((int)rows[i]["id"], ClientData.m_UnitMaster[i].id);
				Assert.Equal((string)unitTable["hash"], SaveDataManager.GetMasterHash(MASTERDB.UNIT_MASTER));

				JsonObject level = (JsonObject)h.Api("get_level_master", new JsonObject
				{
					["get_level_list"] = new JsonObject { ["level_data_id"] = questId.ToString(), ["hash"] = "0" },
				}, session)["result"];
				// The level data must be saved under the quest id as text, with the same hash the
				// registry returns.
				LevelDataMaster saved = SaveDataManager.LoadLevelDataMasterDB(questId.ToString());
				Assert.Equal(questId, saved.level_data_id);
				Assert.Equal((string)level["map_data"], saved.map_data);
				Assert.Equal(saved.hash, SaveDataManager.GetLevelDataMasterHash(questId));
			}
		}
	}
}
