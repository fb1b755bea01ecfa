/*
 * Holds the current game state and, when it changes, calls the handlers registered for states
 * through an array of delegate chains indexed by the GameState value. A new value runs the chain
 * in slot 14 first, then the chain for the destination state, then refreshes the level panels on
 * moves between field and battle. AddChangeGameStateHandler and RemoveChangeGameStateHandler edit
 * the same slots the setter reads. Quitting, or pausing in a state numbered 6 or higher, triggers
 * an automatic save.
 */
using UnityEngine;

namespace GameStatusManager
{
    /// <summary>
    /// ステートの変更を伝達するデリゲートを発動する
    /// </summary>
    public class StatusManager : AppSingleton<StatusManager>
    {
        /// <summary>
        /// ゲームステートが変更されたときのデリゲート
        /// </summary>
        /// <param name="oldState">古いステート</param>
        public delegate void ChangeGameStateHandler(GameState oldState);
        /// <summary>
        /// Holds one multicast chain per state, indexed by (int)GameState. A state value outside 0
        /// to 18 throws IndexOutOfRangeException when it is used as an index.
        /// </summary>
        private ChangeGameStateHandler[] ChangeGameStateEvent = new ChangeGameStateHandler[19];

        /// <summary>
        /// 現在のゲームステートプロパティ
        /// </summary>
        private GameState currentGameState;
        public GameState CurrentGameState
        {
            get { return currentGameState; }
            set
            {
                // Assigning the current value again is a no-op, so no handler runs and no panel is
                // touched.
                if (currentGameState != value)
                {
                    GameState oldState = currentGameState;

                    // The field is updated before any handler runs, so a handler that reads
                    // CurrentGameState sees the new state while its argument carries the old one.
                    currentGameState = value;
                    ChangeGameStateHandler eventManager;
                    
                    eventManager = ChangeGameStateEvent[14];                                     //ステート変更のたびに発動する前提のメソッド
                    if (eventManager != null)
                    {
                        eventManager(oldState);                                                 //ステート変更のたびに発動
                    }

                    // This runs after the slot 14 chain, so a change fires both chains. When the
                    // new state's value is 14, the same chain runs twice.
                    eventManager = ChangeGameStateEvent[(int)value];
                    if (eventManager != null)
                    {
                        eventManager(oldState);                                                 //移行先がnullじゃなきゃ発動
                    }


                    // Boss battles, and battles whose enemy isn't set yet, skip this block, so the
                    // panels stay enabled.
                    if ((oldState == GameState.GameStateField) &&                               //Fieldから
                        (value == GameState.GameStateBattle) &&                                 //Battleに遷移したら
                        (EnemyManager.Instance.CurrentEnemy != null) &&                         //次のバトルの相手が決定済みで
                        (EnemyManager.Instance.CurrentEnemy.IsBoss == false))                   //BossBattleじゃなかったら
                    {
                        //Level更新だけしてパネルは無効化する
                        for (int i = 0; i < LevelPanelManager.Instance.Panels.Length; ++i)
                        {
                            LevelPanelManager.Instance.Panels[i].UpdatePanels();
                            LevelPanelManager.Instance.Panels[i].enabled = false;
                        }
                    }

                    if ((oldState == GameState.GameStateBattle) &&                              //Battleから
                        (value == GameState.GameStateField))                                    //Fieldに遷移したら
                    {
                        //Level更新してパネルも有効化して再描画
                        for (int i = 0; i < LevelPanelManager.Instance.Panels.Length; ++i)
                        {
                            LevelPanelManager.Instance.Panels[i].DoUpdatePanel();
                            LevelPanelManager.Instance.Panels[i].enabled = true;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// ゲーム状態のロジックを処理する関数をステートマシンに登録する
        /// </summary>
        /// <param name="state">登録時のステート名</param>
        /// <param name="handler">登録したい関数</param>
        public void AddChangeGameStateHandler(GameState state, ChangeGameStateHandler handler)
        {
            // Combining into a null slot just stores the handler. Adding the same handler twice
            // makes it run twice per change.
            ChangeGameStateEvent[(int)state] += handler;
        }

        /// <summary>
        /// AddChangeGameStateHandlerで登録した関数を解除する
        /// </summary>
        /// <param name="state">登録時のステート名</param>
        /// <param name="handler">解除したい関数</param>
        public void RemoveChangeGameStateHandler(GameState state, ChangeGameStateHandler handler)
        {
            // Removes the last matching registration. Removing the final handler leaves the slot
            // null, which the setter's null checks skip.
            ChangeGameStateEvent[(int)state] -= handler;
        }

        /////////////////////////////////////////////
        ///    アプリが終了したら自動セーブさせる
        /////////////////////////////////////////////
        protected override void OnApplicationQuit()
        {
            SaveDataManager.SaveFuncGameRestore(false);

            base.OnApplicationQuit();
        }

        /////////////////////////////////////////////
        ///    アプリが一時停止したら自動セーブさせる
        /////////////////////////////////////////////
        private void OnApplicationPause()
        {
            // Compares the numeric state value, so states numbered below 6 pause without saving.
            int thisContext = (int)currentGameState;
            int border = 6;
            if (thisContext >= border)
            {
                SaveDataManager.SaveFuncGameRestore(false);
                Logger.Add("StatusManager::OnApplicationPause");
            }
        }
    }
}
