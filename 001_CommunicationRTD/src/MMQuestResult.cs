/// <summary>
/// Steps m_Mode each frame: clears the battling flag, opens once no menus are closing, runs the
/// QuestClear coroutine, then hands off to the quest menu.
/// </summary>
public class MMQuestResult : UIMenuCtrl {
	public override void Reset() {
		base.Reset();
	}

	protected void Update() {
		if(!BaseUpdate()) {
			return;
		}

		switch(m_Mode) {
		case 0:
			ClientData.m_Battling = false;
			++m_Mode;
			break;
		case 1:
			if(UIMenuCtrl.m_CloseMenuCount == 0) {
				Open();
				m_Mode = 2;
			}
			break;
		case 2:
			if(!openRequest) {
				menuActive = true;
				m_Mode = 100;
			}
			break;
		case 100:
			StartCoroutine (Singleton<ComManager>.Instance.QuestClear ());
			++m_Mode;
			break;
		case 101:
			if (ComManager.IsEnd ()) {
				m_Mode = 9000;
			}
			break;
		case 9000:
			// m_Mode stays 9000, so this message is sent again on every frame.
			parentUI.SendMessage( "QuestMenu" );
			break;
		}
	}
}
