/*
 * Records the books dropped during a quest in DropBooks and spawns an on-screen book object for
 * each one. For each defeated enemy, a drop is chosen from the last received enemy info: bosses
 * match by set ID, death-type enemies by how many have been reached, and the rest by grid cell. A
 * rate-table draw also exists. OpenDialog shows a discard panel that reads all six DropBooks
 * slots. Update then steps through opening, picking a slot by tap and closing, using taps that
 * OnTouch records. SendDropData copies up to five books into ClientData.m_Books.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the most recent tap. OnTouch fills it, and Update's selection state clears isTouch after
/// handling it, so each tap is processed once.
/// </summary>
public class TouchState
{
	/// <summary>直前にタップした場所</summary>
	public GameObject LastHitObj;
	
	/// <summary>直前にタップした場所の名前</summary>
	public string LastHitName;
	
	/// <summary>タッチ中かどうか</summary>
	public bool isTouch = false;
	
	/// <summary>
	/// Clears the tap so a tap made before the dialog opened is not read as a selection.
	/// </summary>
	public void InitTouchData ()
	{
		isTouch = false;
		LastHitName = string.Empty;
		LastHitObj = null;
	}
}

/// <summary>
/// ドロップシステム管理クラス
/// </summary>
public class DropManager : Singleton<DropManager>
{
	/// <summary>ドロップする本の最大数</summary>
	public const int MAX_BOOK_COUNT = 5;
	
	/// <summary>ドロップした本の情報</summary>
	public	UIBook[]	GetBooks;
	
	/// <summary>本の選択位置を指定するカーソル</summary>
	public UISprite		TrashCursol;
	
	/// <summary>捨て選択画面の本</summary>
	public GameObject	Dialog;

	/// <summary>現在選択している本の位置</summary>
	public int	CurrentThrowBook;

	/// <summary>リストに追加された本の数</summary>
	public int	BookCount;

	/// <summary>直前にタップした場所</summary>
	public TouchState	TouchData = new TouchState();

	/// <summary>
	/// One rate-table entry. rate values are added up in order and compared with a 0–99 roll, and
	/// the level is drawn between level_min and level_max inclusive.
	/// </summary>
	private struct DropData
	{
		public int id;
		public int level_max;
		public int level_min;
		public int rate;
	}
    
	/// <summary>このクエストでドロップした本の情報</summary>
	public BookData[] DropBooks = new BookData[ MAX_BOOK_COUNT + 1];

	/// <summary>ドロップする本のデータを扱うクラス</summary>
	public class BookData
	{
		public int id;
		public int level;
		public int category;
		/// <summary>有利属性</summary>
		public int style;
	}
	
	/// <summary>
	/// Update state: 0 is idle, 1 waits for the open animation, 2 is the discard selection, and 3
	/// waits for the close animation.
	/// </summary>
	private int State = 0;
	
	/// <summary>
	/// The sign flips at each alpha limit so the cursor pulses. At 1.5 per second, fading from 1.0
	/// to 0.15 takes about 0.57 seconds.
	/// </summary>
	private float	SpriteAnimeSpeed = 1.5f;

	/// <summary>
	/// Calls UnLoad on each GetBooks element before dropping the reference, so every element must
	/// be non-null here.
	/// </summary>
	public new void UnLoad()
	{
		for(int book = 0; book < GetBooks.Length; book ++){
			GetBooks[book].UnLoad();
			GetBooks[book] = null;
		}
		
		Object.Destroy(TrashCursol);
		TrashCursol = null;
		Dialog = null;
		TouchData = null;
		
		for(int book = 0; book < DropBooks.Length; book ++){
			DropBooks[book] = null;
		}
	}
	
	[SerializeField]
	private UIPanel m_Panel;

	protected override void Awake()
	{
		base.Awake();
		// Keeps Update from running until OpenDialog turns the component on.
		enabled = false;
	}

	private void Update ()
	{
		switch(State){
		case 0:
			break;
		case 1:	// ダイアログ出現中
			// The cursor is only shown and taps only handled once the open animation has finished.
			if(!Dialog.animation.isPlaying){
				State = 2;
				TrashCursol.enabled = true;
			}
			break;
		case 2: // 本棚捨て選択状態
			TrashCursol.alpha -= Time.deltaTime * SpriteAnimeSpeed;
			if(TrashCursol.alpha < 0.15f){
				TrashCursol.alpha = 0.15f;
				SpriteAnimeSpeed *= -1;
			}else if(TrashCursol.alpha > 1.0f){
				TrashCursol.alpha = 1.0f;
				SpriteAnimeSpeed *= -1;
			}
			if(TouchData.isTouch){
				// Tapped objects named Book1 to Book6 select slots 0 to 5. Any other name leaves
				// the current slot unchanged.
				switch(TouchData.LastHitName){
				case "Book1":
					CurrentThrowBook = 0;
					break;
				case "Book2":
					CurrentThrowBook = 1;
					break;
				case "Book3":
					CurrentThrowBook = 2;
					break;
				case "Book4":
					CurrentThrowBook = 3;
					break;
				case "Book5":
					CurrentThrowBook = 4;
					break;
				case "Book6":
					CurrentThrowBook = 5;
					break;
				case "ok":
					// The incoming book in slot 5 overwrites the chosen slot, which discards that
					// book, and slot 5 is then cleared.
					DropBooks[CurrentThrowBook] = DropBooks[5];
					DropBooks[5] = null;

					Singleton<BattleManager>.Instance.Active = true;
					Dialog.animation.Play("dialog_questInfo_close");
					// After the swap exactly five books are held, which is the count SendDropData
					// later sends.
					BookCount = 5;
					Singleton<BattleMenuManager>.Instance.UpdateMenuBooks();
					State = 3;
					break;
				}
				// Every tap other than "ok", including unrecognized names, plays the select sound
				// and the cursor animation.
				if(TouchData.LastHitName == "ok"){
					Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
				}else{
					Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelSelect);
					Dialog.animation.Play("drop_cursor");
				}
				// Moves the cursor onto the selected book's position and keeps its own z so its
				// draw depth does not change.
				TrashCursol.transform.position = new Vector3(GetBooks[CurrentThrowBook].transform.position.x,GetBooks[CurrentThrowBook].transform.position.y,TrashCursol.transform.position.z);
				TouchData.isTouch = false;
			}
			break;
		case 3: // ダイアログを閉じる
			// Once the close animation ends, hides the panel, goes back to idle and disables the
			// component until the next OpenDialog.
			if(!Dialog.gameObject.animation.isPlaying){
				m_Panel.enabled = false;
				m_Panel.gameObject.SetActiveRecursively(false);
				State = 0;
				this.enabled = false;
			}
			break;
		default:
			break;
		}
	}

	/// <summary> ダイアログの表示 </summary>
	public void OpenDialog()
	{
		// Only the panel is null-checked. Dialog, TrashCursol and GetBooks are used below without
		// checks.
		if( m_Panel != null )
		{
			m_Panel.enabled = true;
			m_Panel.gameObject.SetActiveRecursively(true);
		}
		
		TrashCursol.enabled = false;
		InitDialog();
		Dialog.animation.Play("dialog_questInfo_open");
		State = 1;
		this.enabled = true;
	}
	
	/// <summary> ダイアログの初期化 </summary>
	private void InitDialog ()
	{
		TouchData.InitTouchData();
		// The cursor starts on slot 5, the incoming book, so pressing ok straight away targets
		// that slot.
		CurrentThrowBook = 5;
		TrashCursol.transform.position = new Vector3(GetBooks[CurrentThrowBook].transform.position.x,GetBooks[CurrentThrowBook].transform.position.y,TrashCursol.transform.position.z);
		// Loops over MAX_BOOK_COUNT+1 = 6 slots, so all six DropBooks entries must be filled and
		// GetBooks must have at least six elements.
		for(int book = 0; book < MAX_BOOK_COUNT+1; book ++){
			GetBooks[book].InitSprite(ClientData.GetUnitMasterRecord(DropBooks[book].id));
		}
	}
	
	/// <summary> タップした対象の情報を格納 </summary>
	public void OnTouch (GameObject obj)
	{
		// Update only reads this in state 2. While isTouch is still set, a later tap overwrites
		// the stored object.
		TouchData.LastHitObj = obj;
		TouchData.LastHitName = obj.name;
		TouchData.isTouch = true;
	}

	public void SendDropData ()
	{
		// Caps the count at 5, so a sixth book held in slot 5 is never sent.
		if(BookCount > MAX_BOOK_COUNT){
			BookCount = MAX_BOOK_COUNT;
		}
		// The list is only created when null. Otherwise these books are added after any entries it
		// already holds.
		if(ClientData.m_Books == null){
			ClientData.m_Books = new List<ClientData.DropBooks>(BookCount);
		}
		for(int book = 0; book < BookCount; book ++){
			ClientData.DropBooks data = new ClientData.DropBooks();
			data.id = DropBooks[book].id;
			data.level = DropBooks[book].level;
			ClientData.m_Books.Add(data);
		}
	}

    /// <summary>
    /// 対象ユニットの敵データよりドロップ対象となる本を取得
    /// </summary>
    public GameObject GetDropUnit(Enemy enemyData){
        return DrawDrop(enemyData);
    }

    /// <summary>
    /// 指定ドロップデータを使用してドロップする本を取得
    /// </summary>
    private GameObject DrawDrop(DropData[] dropData){
        // N is 1, so the body runs exactly once.
        for( int i = 0, N = 1; i < N; i ++ ){
	        // ドロップ確率
	        int ranValue = UnityEngine.Random.Range(0, 100);
	        // ドロップアイテム抽選
	        int sum = 0;
	        // 0～3まで
	        for( int j = 0; j < MAX_BOOK_COUNT-1; j++ )
	        {
		        // 確率を足していって、ランダム確率より大きければその抽選を行う
		        sum += dropData[j].rate;
		        // Once the sum exceeds the roll, it also exceeds it for every later entry. A
		        // continue from an id-0 entry therefore hands the drop to the next entry.
		        if( sum > ranValue )
		        {
			        // 本が設定されていない場合、どれも入手しない
			        if( dropData[j].id == 0 ){ continue; }
			        // 入手レベル抽選
			        int level = UnityEngine.Random.Range(dropData[j].level_min, dropData[j].level_max+1);
                    if (level <= 0) level = 1;
                    
			        // 本を入手する
                    if( AcquireBook(dropData[j].id, level) )
			        {
				        // ゲームオブジェクトを生成
                        return CreateBook(ClientData.GetUnitMasterRecord(dropData[j].id));
			        }
			        // 取得に失敗したので抜ける
			        continue;
		        }
	        }
            // Reached when the rates of entries 0 to 3 add up to no more than the roll.
            return null;
        }
        return null;
    }

    /// <summary>
    /// 敵データよりドロップ対象となる本を取得
    /// </summary>
    private GameObject DrawDrop(Enemy enemyData)
    {
        // Without received enemy info no drop is possible.
        if(ClientData.m_LastGetEnemyInfo != null)
        {
            // Uses the first boss entry whose enemy_id matches the enemy's set ID. After that
            // match the loop stops, whether or not a book drops.
            if (enemyData.IsBoss)
            {
                for (int i = 0; i < ClientData.m_LastGetEnemyInfo.Length; i ++)
                {
                    CommunicationRTD.EnemyInfo ei = ClientData.m_LastGetEnemyInfo[i];
                    if (!ei.IsBoss()) continue;
                    if (enemyData.GetSetID() != ei.enemy_id) continue;
                    if (ei.drop_unit_id != 0)
                    {
                        // ドロップ対象のレベルを繰り上げ修正
                        int level = ei.drop_unit_level;
                        if (level <= 0) level = 1;
                        // 対象となる本の取得に成功したらゲームオブジェクトを生成
                        if (AcquireBook(ei.drop_unit_id, level))
                        {
                            return CreateBook(ClientData.GetUnitMasterRecord(ei.drop_unit_id));
                        }
                    }
                    break;
                }
            }
            else if (enemyData.IsDeath)
            {
                // A count of -1 marks the death-type drops as finished, so later death-type kills
                // return at once.
                if (ClientData.m_DeathDropCount < 0) return null;
                
                // 対象に到達した回数
                ClientData.m_DeathDropCount ++;
                // 対象に到達した回数が?回目に到達してたらドロップ対象とする
                int count = ClientData.m_DeathDropCount;
                // Gives the n-th death-type kill the n-th IsDeath entry. Example: on the third
                // kill count is 3, and only the third IsDeath entry brings it to 0.
                for (int i = 0; i < ClientData.m_LastGetEnemyInfo.Length; i ++)
                {
                    CommunicationRTD.EnemyInfo ei = ClientData.m_LastGetEnemyInfo[i];
                    if (!ei.IsDeath()) continue;
                    count --;
                    if (count > 0) continue;
                    if (ei.drop_unit_id != 0)
                    {
                        // ドロップ対象のレベルを繰り上げ修正
                        int level = ei.drop_unit_level;
                        if (level <= 0) level = 1;
                        // 対象となる本の取得に成功したらゲームオブジェクトを生成
                        if (AcquireBook(ei.drop_unit_id, level))
                        {
                            return CreateBook(ClientData.GetUnitMasterRecord(ei.drop_unit_id));
                        }
                    }
                    break;
                }
                // ドロップ対象決定回数番目までのパーセンテージ抽選は終わっている
                // 全てのcount値を0にして決定回数に至らないときは終了
                if (count > 0) ClientData.m_DeathDropCount = -1;
            }
            else
            {
                for (int i = 0; i < ClientData.m_LastGetEnemyInfo.Length; i ++)
                {
                    CommunicationRTD.EnemyInfo ei = ClientData.m_LastGetEnemyInfo[i];
                    // ボス系ならスキップ
                    if (ei.IsBoss() || ei.IsDeath()) continue;
                    // Ordinary enemies are matched to their entry by grid cell, taking the first
                    // entry at that cell.
                    if (enemyData.CellIndexX == ei.x && enemyData.CellIndexY == ei.y)
                    {
                        if (ei.drop_unit_id != 0)
                        {
                            // ドロップ対象のレベルを繰り上げ修正
                            int level = ei.drop_unit_level;
                            if (level <= 0) level = 1;
                            // 対象となる本の取得に成功したらゲームオブジェクトを生成
                            if (AcquireBook(ei.drop_unit_id, level))
                            {
                                return CreateBook(ClientData.GetUnitMasterRecord(ei.drop_unit_id));
                            }
                        }
                        break;
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// 指定IDの本をリストへ追加する
    /// </summary>
    public bool AcquireBook(int nBookID, int nBookLevel)
    {
        // リストへ格納	
        DropBooks[BookCount] = new BookData();
        // Writes at index BookCount and then advances it. With five books already held, the new
        // book lands in slot 5, which the discard dialog treats as the incoming book.
        DropBooks[BookCount].id = nBookID;
        DropBooks[BookCount].level = nBookLevel;
        DropBooks[BookCount].category = ClientData.GetUnitMasterRecord(nBookID).category;
		DropBooks[BookCount].style = ClientData.GetUnitMasterRecord(nBookID).style;
        BookCount ++;
        
        // Returns true whenever it completes, so callers always go on to create the object.
        return true;
    }

    /// <summary>
    /// GameBoardにドロップする本を配置
    /// </summary>
    private GameObject CreateBook(MasterDataRTD.UnitMaster unit)
    {
        // インスタンス生成.
        GameObject	book = Instantiate(AssetLoader.Load("Prefab/UI/book")) as GameObject;
		// Registers the new object with the UI manager before its sprite and effect are set.
		UIManager.Instance.AddObject(book);
		// ドロップ子情報セット		
		UIBook ubook = book.GetComponent<UIBook>();
		ubook.InitSprite(unit);
		
		// The glow effect appears at the battle manager's effect anchor, not at the book's own
		// position.
		Vector3 effectPos = BattleManager.Instance.EffectPos.transform.position;
        // ドロップ発光生成
        switch(unit.category)
        {
			// Categories 1 to 6 each pick a different glow effect. Any other category creates no
			// effect.
			case 1	: // アーマード
				ParticleManager.Instance.CreateAutoDestroyParticle(EffectData.EffectID.SHINE1, effectPos, false);
				break;
			case 2	: // アルカナ
				ParticleManager.Instance.CreateAutoDestroyParticle(EffectData.EffectID.GET3, effectPos, false);
				break;
			case 3	: // カードア
				ParticleManager.Instance.CreateAutoDestroyParticle(EffectData.EffectID.GET4, effectPos, false);
				break;
			case 4	: // ファンタジーレベル別
				ParticleManager.Instance.CreateAutoDestroyParticle(EffectData.EffectID.GET5, effectPos, false);
				break;
			case 5	: // 呪紋書レベル別
				ParticleManager.Instance.CreateAutoDestroyParticle(EffectData.EffectID.GET6, effectPos, false);
				break;
			case 6	: // 天空書レベル別
				ParticleManager.Instance.CreateAutoDestroyParticle(EffectData.EffectID.GET7, effectPos, false);
				break;
        }
		// Init runs last, after the sprite has been set from the unit record.
		ubook.Init();
		return book;
    }
}
