/*
 * Runs the per-frame turn logic and the entry coroutine for each game state of a two-player card
 * match played over Photon. UpdateMyTurn and UpdateEnemyTurn handle the side whose turn it is: the
 * local timeout auto-play, the CPU opponent on the master, or replaying received actions. Both
 * then call UpdateTurn for the shared master-side checks. Received network items arrive in
 * receiveDataList and are consumed by adding them to removeReceiveDataList. StartState resets
 * canUpdateFlg and starts one coroutine for the new state, and most coroutines set canUpdateFlg
 * back to true and may chain the next state, from StartInit through CONNECT_IN_ROOM, CHECK_STATE,
 * READY, SET_DATA and CONNECT_GAME_START.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;

public partial class GameController : Photon.MonoBehaviour, GameInputManager.InputEventListner
{
    #region 更新処理
    /// <summary>
    /// Called each update while the local side holds the turn. A seated player in a non-CPU match
    /// gets an automatic play when the turn timer runs out during hand or deck selection. A
    /// spectator instead replays the actions received from the network. Both cases end in
    /// UpdateTurn.
    /// </summary>
    private void UpdateMyTurn(List<PhotonGameManager.ReceiveData> receiveDataList, List<PhotonGameManager.ReceiveData> removeReceiveDataList)
    {
        GamePlayerData myData = RPCManager.instance.pgm.myPlayerData;

        //ターンのタイマーの処理をここで
        if (myData.isPlayer())
        {
            if (cpuPlayFlg == false)
            {
                if (turnState == TurnState.HAND_CARD_SELECT || turnState == TurnState.DECK_CARD_SELECT)
                {
                    if (timeLimitViewer != null &&
                        timeLimitViewer.isTimeOver() == true)
                    {
                        // The timeout is marked on the viewer first, then any highlight effects
                        // are cleared, and only then is a card chosen and played.
                        timeLimitViewer.SetTimeOutExecFlg();
                        //時間オーバー処理
                        //演出消しておく
                        SetAllCardTmpHitDisable(true);

                        // A card the user has already selected takes priority, so a timeout plays
                        // the player's own pick when there is one. The fallbacks below apply only
                        // when nothing is selected.
                        CardObject card = OnInputEventGetSelectCard();

                        // The input manager's parameters are cleared before the automatic play
                        // runs.
                        GameInputManager inMgr = gameObject.GetComponent<GameInputManager>();
                        inMgr.ClearParam();

                        if (card == null)
                        {
                            if (turnState == TurnState.HAND_CARD_SELECT)
                            {
                                // The hand must hold at least one card here, because index 0 is
                                // read without a count check. The chosen card is marked as
                                // selected in the hand view so it displays like a manual pick.
                                card = dicHandViewer[PlayerType.MY].cards[0];
                                dicHandViewer[PlayerType.MY].SetSelect(card);
                            }
                            else
                            {
                                // In deck-select the open deck card is used as the fallback card.
                                card = deckCardViewer.GetOpenCard();
                                if (Debug.isDebugBuild) Debug.Log("turnTimeLimit error turnState:" + turnState);
                            }
                        }

                        // If the deck also had no open card, nothing is played and the timeout
                        // only produces a log line.
                        if (card == null)
                        {
                            if (Debug.isDebugBuild) Debug.Log("turnTimeLimit error card none turnState:" + turnState);
                        }
                        else if (card.cardState == CardObject.CardState.CARD_STATE_DECK_OPEN)
                        {
                            // An open deck card has to be placed onto a matching field card, and
                            // the first match in the list is used. For example, with two matches
                            // the card goes onto matchingCardList[0]. With no match the timeout
                            // plays nothing.
                            List<CardObject> matchingCardList = fieldCardViewer.GetMatchingFieldCardList(card);
                            if (matchingCardList.Count > 0)
                            {
                                OnInputEventTakeOutCard(card, matchingCardList[0], TakeOutType.TAKEOUT_TYPE_AUTO);
                            }
                            else
                            {
                                if (Debug.isDebugBuild) Debug.Log("turnTimeLimit error takeout deckCard field none match");
                            }
                        }
                        else
                        {
                            // A hand card is passed as its own target, which is the same form the
                            // CPU and proxy plays use when no field card is chosen.
                            OnInputEventTakeOutCard(card, card, TakeOutType.TAKEOUT_TYPE_AUTO);
                        }

                    }
                }
            }
        }
        else if (myData.isSpectator())
        {
            ExecOtherPlayerAction(receiveDataList, removeReceiveDataList);
        }

        UpdateTurn(receiveDataList, removeReceiveDataList);
    }

    /// <summary>
    /// Called each update during the opponent's turn. In a CPU match only the master client
    /// simulates the opponent; every other client, and every client in a human match, replays the
    /// actions received from the network. UpdateTurn then runs the shared checks.
    /// </summary>
    private void UpdateEnemyTurn(List<PhotonGameManager.ReceiveData> receiveDataList, List<PhotonGameManager.ReceiveData> removeReceiveDataList)
    {
        GamePlayerData myData = RPCManager.instance.pgm.myPlayerData;

        if (cpuPlayFlg)
        {
            //相手の操作
            if (PhotonNetwork.isMasterClient)
            {
                //ランダムで自分で操作
                if (turnState == TurnState.HAND_CARD_SELECT)
                {
                    // Random.Range with int arguments excludes the upper bound, so with 8 cards
                    // the index falls in 0 to 7. The hand must not be empty, or the index read
                    // fails.
                    int handCardNum = dicHandViewer[PlayerType.ENEMY].cards.Count;
                    CardObject card = dicHandViewer[PlayerType.ENEMY].cards[Random.Range(0, handCardNum)];

                    //ハンドを選択
                    card.ChangeState(CardObject.CardState.CARD_STATE_HAND_SELECT);

                    // The move is sent over RPC first and then applied locally with
                    // TakeOutOtherHandCard, so the master and the remote client apply the same
                    // move with the same round and turn number.
                    List<CardObject> matchingCardList = fieldCardViewer.GetMatchingFieldCardList(card);
                    if (matchingCardList.Count == 0)
                    {
                        //送信
                        RPCManager.instance.pgm.SendRPCTakeOutHandCard(roundDataManager.round, turnNum, card, card);
                        //自分で処理
                        TakeOutOtherHandCard(card, card);
                    }
                    else
                    {
                        //送信
                        RPCManager.instance.pgm.SendRPCTakeOutHandCard(roundDataManager.round, turnNum, card, matchingCardList[0]);
                        //自分で処理
                        TakeOutOtherHandCard(card, matchingCardList[0]);
                    }
                }
                else if (turnState == TurnState.DECK_CARD_SELECT)
                {
                }
            }
            else
            {
                ExecOtherPlayerAction(receiveDataList, removeReceiveDataList);
            }
        }
        else
        {
            ExecOtherPlayerAction(receiveDataList, removeReceiveDataList);
        }

        UpdateTurn(receiveDataList, removeReceiveDataList);
    }

    /// <summary>
    /// Holds the checks shared by both turn sides: counter events, the spectator hand view, and the
    /// master's duties. These duties are answering data requests, ending rounds when players leave,
    /// and playing on behalf of a departed player. Non-master clients only apply forced round
    /// endings sent by the master.
    /// </summary>
    private void UpdateTurn(List<PhotonGameManager.ReceiveData> receiveDataList, List<PhotonGameManager.ReceiveData> removeReceiveDataList)
    {
        // The state is captured before CanCounterEvent because that call may switch state. In that
        // case the rest of this method would act on a turn that has already ended.
        State prevState = state;
        //カウンターのイベントがあるかどうかを確認
        CanCounterEvent(CHECK_TURN_EVENT_LIST);

        if (prevState != state) return;

        //共通的な処理(マスターor相手操作権限剥奪)
        PhotonGameManager pgm = RPCManager.instance.pgm;
        bool flg = true;
        GamePlayerData myPlayerData = pgm.myPlayerData;
        GamePlayerData player1PlayerData = pgm.playerData1;
        GamePlayerData player2PlayerData = pgm.playerData2;
        // A spectator's MY hand view follows player2's OPEN_HAND_FLG property. flg starts true and
        // is passed by ref, so it stays true unless the call writes a value.
        if (myPlayerData.isSpectator() && player2PlayerData != null)
        {
            GamePlayerData.GetCustomProperties<bool>(player2PlayerData.GetPlayerCustomProperties(), Constants.PlayerCustomPropertyKey.OPEN_HAND_FLG, ref flg);

            // ChangeReverseAll runs only when the view disagrees with the flag, so the hand is not
            // re-flipped on every update.
            if (dicHandViewer[PlayerType.MY].viewFlg != flg) dicHandViewer[PlayerType.MY].ChangeReverseAll(flg);
        }

        //共通の処理(マスター)
        if (PhotonNetwork.isMasterClient)
        {
            //マスターに他のプレイヤーからのリクエスト飛び込み対応
            if (turnState == TurnState.HAND_CARD_SELECT)
            {
                // The master answers at most one game-data request per update, because of the
                // break, and only during hand selection. The item is queued in
                // removeReceiveDataList instead of being removed here, because removing from a
                // List while a foreach enumerates it throws InvalidOperationException.
                foreach (PhotonGameManager.ReceiveData data in receiveDataList)
                {
                    if (data.key == PhotonGameManager.ReceiveDataKey.REQ_GAME_DATA)
                    {
                        // The payload is the requester's view ID, which is cast from object and
                        // used to address the reply.
                        int viewID = (int)data.data;
                        removeReceiveDataList.Add(data);
                        pgm.SendRPCGameData(viewID, GetSendGameData(false));
                        break;
                    }
                }
            }

            //両方切断していたら終了
            if (player1PlayerData != null && player2PlayerData != null && player1PlayerData.leaveFlg == true && player2PlayerData.leaveFlg == true)
            {
                pgm.SendRPCForceEndRoundScene(FORCE_END_ROUND_MSG_LEAVE_PLAYER);
                ForceEndRound(FORCE_END_ROUND_MSG_LEAVE_PLAYER);
            }
            //観戦者がいる場合はコンピュータ戦を強制終了
            else if (cpuPlayFlg == true && pgm.GetGamePlayerNum(false) >= 3 && state == State.MY_TURN && turnState == TurnState.HAND_CARD_SELECT)
            {
                ForceEndRound(FORCE_END_ROUND_MSG_ENTORY_PLAYER);
                SoundManager.instance.PlayJingle(SoundManager.JingleType.KOIKOI);
            }
            //コンピュータ戦中に相手が切断していたら強制終了
            else if (cpuPlayFlg == true && player2PlayerData != null && player2PlayerData.leaveFlg == true && state == State.MY_TURN && turnState == TurnState.HAND_CARD_SELECT)
            {
                RPCManager.instance.pgm.SendRPCForceEndRoundScene(FORCE_END_ROUND_MSG_LEAVE_PLAYER);
                ForceEndRound(FORCE_END_ROUND_MSG_LEAVE_PLAYER);
            }
            //こいこいのダイアログ起動
            else if (canProcyFlg == true)
            {
                string activeID = string.Empty;
                string player1 = pgm.player1UserId;
                string player2 = pgm.player2UserId;

                if (!string.IsNullOrEmpty(player1) && !string.IsNullOrEmpty(player2))
                {
                    if (myPlayerData.isPlayer())
                    {
                        if (myPlayerData.userId.Equals(player2))     activeID = currentPlayer != PlayerType.MY ? player1 : player2;
                        else                                         activeID = currentPlayer != PlayerType.MY ? player2 : player1;
                    }
                    else
                    {
                        activeID = currentPlayer != PlayerType.MY ? player1 : player2;
                    }
                }

                // The proxy acts only when the current player's ID is recorded in
                // dicPlayerLeaveFlg as having left. Otherwise canProcyFlg stays set and the check
                // repeats on the next update.
                if (!string.IsNullOrEmpty(activeID) &&
                    dicPlayerLeaveFlg.ContainsKey(activeID) &&
                    dicPlayerLeaveFlg[activeID] == true)
                {
                    // If the koikoi dialog is open during deck-card take-out, the absent player is
                    // made to continue. The koikoi count is raised, the RPC is sent, the animation
                    // starts and the dialog is closed.
                    if (koikoiDialog.gameObject.activeSelf == true && turnState == TurnState.DECK_CARD_TAKE_OUT)//もしダイアログがでていたらこいこいして終了
                    {
                        dicKoiKoiCnt[currentPlayer]++;
                        pgm.SendRPCKoiKoi(roundDataManager.round, turnNum);
                        StartCoroutine(StartKoiKoiAnime());
                        koikoiDialog.SetView(false, KoiKoiDialog.Type.SELF_KOIKOI);
                        canProcyFlg = false;
                        if (Debug.isDebugBuild) Debug.Log("UpdateTurn Procy exec KoiKoi currentPlayer:" + currentPlayer);
                    }
                    else if (turnState == TurnState.HAND_CARD_SELECT)//手札だしてなければ手札だし
                    {
                        // The absent player's first hand card is played with itself as the target,
                        // which is sent to others first and then applied locally, like the CPU
                        // hand play.
                        CardObject handCard = dicHandViewer[currentPlayer].cards[0];
                        pgm.SendRPCTakeOutHandCard(roundDataManager.round, turnNum, handCard, handCard);
                        TakeOutOtherHandCard(handCard, handCard);
                        canProcyFlg = false;
                        if (Debug.isDebugBuild) Debug.Log("UpdateTurn Procy exec TakeOutHandCard currentPlayer:" + currentPlayer + " cardIndex:" + handCard.cardIndex);
                    }
                    else if (turnState == TurnState.DECK_CARD_SELECT)//デッキカードだしてなければデッキカードだし
                    {
                        CardObject deckCard = deckCardViewer.GetOpenCard();
                        List<CardObject> matchingFieldCardList = fieldCardViewer.GetMatchingFieldCardList(deckCard);
                        // The proxy deck play needs at least two matching field cards and then
                        // uses the first. With fewer matches it only logs, and canProcyFlg stays
                        // true, so the same check runs again on the next update.
                        if (matchingFieldCardList.Count >= 2)
                        {
                            pgm.SendRPCTakeOutDeckCard(roundDataManager.round, turnNum, deckCard, matchingFieldCardList[0]);
                            TakeOutDeckCard(deckCard, matchingFieldCardList[0]);
                            canProcyFlg = false;
                            if (Debug.isDebugBuild) Debug.Log("UpdateTurn Procy exec TakeOutDeckCard currentPlayer:" + currentPlayer + "cardIndex:" + deckCard.cardIndex + " targetCardIndex:" + matchingFieldCardList[0].cardIndex);
                        }
                        else
                        {
                            if (Debug.isDebugBuild) Debug.Log("UpdateTurn Procy exec TakeOutDeckCard match error num" + matchingFieldCardList.Count);
                        }
                    }
                }
            }
        }
        else
        {
            //対局終了強制（仮想としてこっちを使う）
            foreach (PhotonGameManager.ReceiveData data in receiveDataList)
            {
                // Forced round endings from the master apply only during MY_TURN or ENEMY_TURN.
                // Outside those states the item is not added to removeReceiveDataList and is left
                // in the received list.
                if (data.key == PhotonGameManager.ReceiveDataKey.SEND_FORCE_END_ROUND_STATE)
                {
                    if (state == State.MY_TURN || state == State.ENEMY_TURN)
                    {
                        string msg = (string)data.data;
                        ForceEndRound(msg);
                        removeReceiveDataList.Add(data);
                    }
                }
            }
        }
    }

    /// <summary>
    /// On the master, each user ID in dicReturnRoomPlayer gets a lose-leave RPC and is then
    /// removed. The keys are copied into a new list first, because removing entries from a
    /// Dictionary while enumerating its Keys throws.
    /// </summary>
    private void UpdateGameResult()
    {
        if (PhotonNetwork.isMasterClient)
        {
            PhotonGameManager pgm = RPCManager.instance.pgm;
            List<string> returnPlayerList = new List<string>(pgm.dicReturnRoomPlayer.Keys);
            foreach (string nextId in returnPlayerList)
            {
                pgm.SendRPCLosePlayerLeaveRoom(nextId);
                pgm.dicReturnRoomPlayer.Remove(nextId);
            }
        }
    }

    private void UpdateRetry()
    {
    }

    private void UpdateGameEnd()
    {
        // Counter events are checked before the dealFlg guard, so they are still processed when no
        // game was dealt.
        CanCounterEvent(CHECK_GAME_END_EVENT_LIST);

        // Without a dealt game there is no result to walk through, and the method returns at this
        // point.
        if (dealFlg == false) return;//何もせずスキップ

        PhotonGameManager pgm = RPCManager.instance.pgm;
        GamePlayerData myPlayerData = pgm.myPlayerData;

        if (PhotonNetwork.isMasterClient)
        {
            // In a CPU match the master moves through the result screens only when
            // CheckOtherAllNextPlayState is true. The first pass hides the total result. A later
            // pass in TOTAL_RESULT_END_WAIT cleans up and returns to CHECK_STATE with the player
            // set to WAIT.
            if (cpuPlayFlg)
            {
                //相手もこっちに来て終了になるまで待つ
                if (resultViewer.state == GameResultViewer.State.TOTAL_RESULT)
                {
                    if (pgm.CheckOtherAllNextPlayState() == true)
                    {
                        resultViewer.HideTotalResutl();
                    }
                }
                else if (resultViewer.state == GameResultViewer.State.TOTAL_RESULT_END_WAIT)
                {
                    if (pgm.CheckOtherAllNextPlayState() == true)
                    {
                        CleanGame();

                        if (Debug.isDebugBuild) Debug.Log("UpdateGameEnd masterClient cpuEnd");

                        myPlayerData.ChangeState(GamePlayerData.State.WAIT, true);
                        ChangeState(State.CHECK_STATE);
                        SoundManager.instance.PlayBgm(SoundManager.BgmType.OTHER, 0.75f);

                    }
                }
            }
            else
            {
                // In a human match, a master who is a player and lost or drew is sent to
                // LEAVE_GAME right away. A winning master, or a master who is not a player, waits
                // for the others before advancing through the result screens.
                GameResultData resultData = roundDataManager.GetTargetPlayerResultData(PlayerType.MY);

                bool leaveFlg = false;
                if (myPlayerData.isPlayer())
                {
                    if (resultData.GetGameResult() == Constants.GameResultType.LOSE) leaveFlg = true;
                    else if (resultData.GetGameResult() == Constants.GameResultType.DRAW) leaveFlg = true;
                }

                if (leaveFlg)
                {
                    ChangeState(GameController.State.LEAVE_GAME);
                    SoundManager.instance.PlayBgm(SoundManager.BgmType.OTHER, 0.75f);
                }
                else
                {
                    //両者が次のステートに移っていたら
                    if (pgm.CheckOtherAllNextPlayState() == true)
                    {
                        if (resultViewer.state == GameResultViewer.State.TOTAL_RESULT)
                        {
                            resultViewer.HideTotalResutl();
                        }
                        else if (resultViewer.state == GameResultViewer.State.TOTAL_RESULT_END_WAIT)
                        {
                            // In ONLINE mode, when the player count is at most one, the master
                            // goes to IN_NEW_ROOM instead of CHECK_STATE. Both paths clean up,
                            // hide the common dialog over 0.3s, set WAIT and switch the BGM.
                            if (GlobalData.instance.gameMode == Constants.GameMode.ONLINE)
                            {
                                //別途操作してもらう
                                int playerNum = pgm.GetGamePlayerNum(true);
                                if (playerNum <= 1)
                                {
                                    if (Debug.isDebugBuild) Debug.Log("UpdateGameEnd masterClient newRoom");
                                    //ゲーム終わっていったん終了
                                    CleanGame();
                                    commonDialog.Hide(0.3f);

                                    myPlayerData.ChangeState(GamePlayerData.State.WAIT, true);
                                    ChangeState(State.IN_NEW_ROOM);
                                    SoundManager.instance.PlayBgm(SoundManager.BgmType.OTHER, 0.75f);

                                }
                                else
                                {
                                    if (Debug.isDebugBuild) Debug.Log("UpdateGameEnd masterClient checkState playerNum:" + playerNum);
                                    //ゲーム終わっていったん終了
                                    CleanGame();
                                    commonDialog.Hide(0.3f);

                                    myPlayerData.ChangeState(GamePlayerData.State.WAIT, true);
                                    ChangeState(State.CHECK_STATE);
                                    SoundManager.instance.PlayBgm(SoundManager.BgmType.OTHER, 0.75f);
                                }
                            }
                            else
                            {
                                //ゲーム終わっていったん終了
                                CleanGame();
                                commonDialog.Hide(0.3f);

                                myPlayerData.ChangeState(GamePlayerData.State.WAIT, true);
                                ChangeState(State.CHECK_STATE);
                                SoundManager.instance.PlayBgm(SoundManager.BgmType.OTHER, 0.75f);
                            }
                        }
                    }
                }

            }
        }
        else
        {
            // A non-master player advances through the result screens only after a WIN, and does
            // so without waiting on CheckOtherAllNextPlayState. Any other result sends them to
            // LEAVE_GAME.
            if (myPlayerData.isPlayer())
            {
                GameResultData resultData = roundDataManager.GetTargetPlayerResultData(PlayerType.MY);
                if (Debug.isDebugBuild) Debug.Log("none MasterClient resutType:" + resultData.GetGameResult());


                if (resultData.GetGameResult() == Constants.GameResultType.WIN)
                {
                    //勝った場合自動で復帰対応
                    if (resultViewer.state == GameResultViewer.State.TOTAL_RESULT)
                    {
                        resultViewer.HideTotalResutl();
                    }
                    else if (resultViewer.state == GameResultViewer.State.TOTAL_RESULT_END_WAIT)
                    {
                        //別途操作してもらう
                        myPlayerData.ChangeState(GamePlayerData.State.WAIT, true);
                        CleanGame();
                        ChangeState(GameController.State.CHECK_STATE);
                        SoundManager.instance.PlayBgm(SoundManager.BgmType.OTHER, 0.75f);
                    }
                }
                else
                {
                    ChangeState(GameController.State.LEAVE_GAME);
                    SoundManager.instance.PlayBgm(SoundManager.BgmType.OTHER, 0.75f);
                }
            }
            else
            {
                //負けた場合自動で復帰対応
                if (resultViewer.state == GameResultViewer.State.TOTAL_RESULT)
                {
                    resultViewer.HideTotalResutl();
                }
                else if (resultViewer.state == GameResultViewer.State.TOTAL_RESULT_END_WAIT)
                {
                    //別途操作してもらう
                    CleanGame();
                    myPlayerData.ChangeState(GamePlayerData.State.WAIT, true);

                    ChangeState(GameController.State.CHECK_STATE);
                    SoundManager.instance.PlayBgm(SoundManager.BgmType.OTHER, 0.75f);
                }
            }
        }
    }
    #endregion

    #region ステート制御

    private void EndState(State nextState)
    {
        
    }

    /// <summary>
    /// Entry point for each new state; state already holds the new value, and prevState is
    /// forwarded to the turn coroutines. canUpdateFlg is cleared so update processing pauses until
    /// the started coroutine sets it again. A state without a case here starts no coroutine and
    /// leaves canUpdateFlg false.
    /// </summary>
    private void StartState(State prevState)
    {
        // The timer that measures how long a state has been held is restarted from 0 on every
        // state change.
        if (stateHoldErrorTimeChecker != null) stateHoldErrorTimeChecker.Set(0.0f);
        canUpdateFlg = false;
        switch (state)
        {
            case State.INIT: StartCoroutine(StartInit()); break;//ゲーム初回初期化

            case State.CONNECT_IN_ROOM: StartCoroutine(StartConnectInRoom()); break;//ルーム入室

            case State.CHECK_STATE: StartCoroutine(StartCheckState()); break;//状態確認。ゲームに入った時に呼ばれる。

            case State.READY: StartCoroutine(StartReady()); break;//戦闘準備
            case State.READY_OK: StartCoroutine(StartReadyOk()); break;//戦闘準備OK

            case State.SET_DATA: StartCoroutine(StartSetData()); break;//サーバーから通信対戦データ取得。サーバーから親決め

            case State.CONNECT_GAME_START: StartCoroutine(StartConnectGameStart()); break;//サーバーにゲームスタートを通知

            case State.VIEW_PARENT: StartCoroutine(StartViewParent()); break;//サーバーから親決め

            case State.DEAL: StartCoroutine(StartDeal()); break;//カード配りとカードデータ決め



            // The previous state is passed so the turn start can depend on which state it came
            // from.
            case State.MY_TURN: StartCoroutine(StartMyTurn(prevState)); break;//自分の番
            case State.ENEMY_TURN: StartCoroutine(StartEnemyTurn(prevState)); break;//相手の番

                
            case State.GAME_RESULT: StartCoroutine(StartGameResult()); break;//ゲームの死亡もしくは連続が確定

            case State.RETRY: StartCoroutine(StartRetry()); break;//こいこいして死んだ場合またはをこいこいしてトータル計算をした場合


            case State.CONNECT_GAME_END: StartCoroutine(StartConnectGameEnd()); break;//サーバーにゲーム結果を送信。ステートがおかしい場合も。

            case State.GAME_END: StartCoroutine(StartGameEnd()); break;//ゲームの結果が確定した場合

            case State.IN_NEW_ROOM: StartCoroutine(StartInNewRoom()); break;//新規ルームに入場

            case State.CONNECT_PHOTON_LOBBY: StartCoroutine(StartJoinPhotonLobby()); break;

            // The room-join coroutine receives the current round type along with the fixed
            // arguments 3 and 1f.
            case State.CONNECT_PHOTON_ROOM: StartCoroutine(StartJoinPhotonRoom(roundDataManager.roundType, 3, 1f)); break;

            case State.CONNECT_PHOTON_REMATCH_ROOM: StartCoroutine(StartRematchPhotonRoom()); break;
                

            case State.VIEW_MESSAGE: StartCoroutine(StartViewMessage()); break;  
            case State.LEAVE_GAME: StartCoroutine(StartLeaveGame()); break;//ゲーム退室



            case State.ERROR_COMMON: StartCoroutine(StartErrorCommon()); break;

            case State.CONNECT_ERROR_COMMON: StartCoroutine(StartConnectErrorCommon()); break;

            case State.CONNECT_ERROR_VERSION_UP: StartCoroutine(StartConnectErrorVersionUp()); break;

            case State.CONNECT_ERROR_MAINTENANCE: StartCoroutine(StartConnectErrorMaintenance()); break;

            case State.CONNECT_ERROR_BAN: StartCoroutine(StartConnectErrorBan()); break;
        }
    }

    /// <summary>
    /// ゲームシーンの初回初期化。Awake から同期的に走るので、Update が参照するもの(errorDCDialog など)は
    /// 最初の yield より前に作る。最後にシーンフェードを明けて、他のルーム入室経路と同じく CONNECT_IN_ROOM へ。
    /// </summary>
    IEnumerator StartInit()
    {
        //入力
        GameInputManager inputManager = gameObject.GetComponent<GameInputManager>();
        // This controller is registered as the input listener, and the same inputManager is later
        // handed to every card created below.
        inputManager.Init(this);

        //タイマー
        updateTimeChecker = TimeChecker.CreateChecker(0f);
        stateHoldErrorTimeChecker = TimeChecker.CreateChecker(0f);

        //フェード(シーン全体は黒から明ける、ダイアログ用の暗幕は透明から)
        nguiAllFade = NGUIFadeObject.CreateObject(uiOnNGUIPanel.gameObject, true);
        // Depth decides stacking. The full-scene fade at 1000 sits above the error dialog at 900
        // and the connect dialog at 800. The dialog backdrop at 99 sits just under the dialogs at
        // 100. The scene fade starts opaque and the backdrop starts transparent.
        nguiAllFade.SetAlpha(1f);
        nguiAllFade.SetDepth(1000);

        nguiFade = NGUIFadeObject.CreateObject(uiOnNGUIPanel.gameObject, true);
        nguiFade.SetAlpha(0f);
        nguiFade.SetDepth(99);

        fadeObj = FadeObject.CreateObject(gameObject, true);

        //切断ダイアログ
        errorDCDialog = PhotonErrorDisconnectDialog.CreateObject(uiOnNGUIPanel.gameObject);
        // When the disconnect dialog fires its callback, the scene fades to black over 0.5s and
        // the BGM stops over 0.3s.
        errorDCDialog.Init(() => {
            StartCoroutine(Fade(1f, 0.5f));
            SoundManager.instance.StopBgm(0.3f);
        });
        errorDCDialog.SetDepth(900);

        //ラウンド情報(月数は入ったルームのプロパティから)
        roundDataManager = new GameRoundDataManager();
        // Inside a room, the round type comes from the room's properties, so every client uses the
        // room's setting. Outside a room it falls back to GlobalData.
        roundDataManager.Init(PhotonNetwork.room != null ? PhotonGameManager.GetRoundType(PhotonNetwork.room) : GlobalData.instance.gameRoundType);
        roundEffect = RoundEffectObject.CreateObject(uiPanel.gameObject);
        roundViewer = RoundViewer.CreateObject(uiPanel.gameObject);

        //カード置き場
        deckCardViewer = DeckCardViewer.CreateObject(gameObject);
        deckCardViewer.Init();
        fieldCardViewer = FieldCardViewer.CreateObject(gameObject);
        fieldCardViewer.Init();
        dicHandViewer = new Dictionary<PlayerType, HandCardViewer>();
        dicGetCardViewer = new Dictionary<PlayerType, GetCardViewer>();
        dicWinningData = new Dictionary<PlayerType, List<WinningHandData>>();
        dicWinningTypeValue = new Dictionary<PlayerType, Dictionary<WinningHandData.WinningHandType, int>>();
        dicWinningLabel = new Dictionary<PlayerType, Dictionary<WinningHandData.WinningHandType, WinningLabel>>();
        dicKoiKoiCnt = new Dictionary<PlayerType, int>();
        // Every per-player dictionary gets one entry for each PlayerType value, so later lookups
        // by MY, ENEMY or currentPlayer do not miss.
        foreach (PlayerType playerType in System.Enum.GetValues(typeof(PlayerType)))
        {
            dicHandViewer[playerType] = HandCardViewer.CreateObject(gameObject);
            dicHandViewer[playerType].Init(playerType);
            dicGetCardViewer[playerType] = GetCardViewer.CreateObject(gameObject);
            dicGetCardViewer[playerType].Init(playerType);
            dicWinningData[playerType] = new List<WinningHandData>();
            dicWinningTypeValue[playerType] = new Dictionary<WinningHandData.WinningHandType, int>();
            dicWinningLabel[playerType] = new Dictionary<WinningHandData.WinningHandType, WinningLabel>();
            dicKoiKoiCnt[playerType] = 0;
            dicGetMonViewer[playerType] = GameGetMonViewer.CreateObject(uiPanel.gameObject);
            dicGetMonViewer[playerType].Init(playerType);
            dicWinningChainViewer[playerType] = GameWinningChainViewer.CreateObject(uiPanel.gameObject);
            dicWinningChainViewer[playerType].Init(playerType);
        }

        //花札48枚を山札に(入力はGameInputManager経由でこのクラスへ)
        foreach (CardObject.Month month in System.Enum.GetValues(typeof(CardObject.Month)))
        {
            // _empty is skipped. For each remaining month, one card is created per MonthIndex
            // value and added to the deck face down in the deck state.
            if (month == CardObject.Month._empty) continue;
            foreach (CardObject.MonthIndex monthIndex in System.Enum.GetValues(typeof(CardObject.MonthIndex)))
            {
                CardObject card = CardObject.CreateObject(deckCardViewer.gameObject);
                card.Init(month, monthIndex, CardObject.CardState.CARD_STATE_DECK, "DeckCards", 0, true, Vector3.zero, inputManager);
                deckCardViewer.AddCard(card, false);
            }
        }

        //ライト
        dicGameLight = new Dictionary<GameLightObj.LightType, GameLightObj>();
        foreach (GameLightObj.LightType lightType in System.Enum.GetValues(typeof(GameLightObj.LightType)))
        {
            dicGameLight[lightType] = GameLightObj.CreateObject(gameObject, lightType);
            dicGameLight[lightType].SetView(false, false);
        }

        //演出・結果
        effectManager = GameEffectManager.CreateObject(uiOnNGUIPanel);
        resultViewer = GameResultViewer.CreateObject(uiResultPanel.gameObject);
        resultViewer.Init(uiResultPanel);

        //手番のカーソルと勝者アイコン
        userIconCursor = CommonNGUISprite.CreateObject(uiPanel.gameObject, true);
        userIconCursor.Init("Game", USER_ICON_SURSOR_NAME);
        userIconCursor.SetDepth(USER_ICON_CURSOR_DEPTH);
        userIconCursor.SetColor(Constants.COLOR_CLEAR);
        winnerUserIcon = CommonNGUITexture.CreateObject(uiOnNGUIPanel.gameObject);
        winnerUserIcon.Init(null, USER_ICON_DEPTH);
        winnerUserIcon.SetAlpha(0f);

        //制限時間(手番とこいこいダイアログで共用)
        timeLimitViewer = GameTimeLimitIconViewer.CreateObject(uiPanel.gameObject);
        timeLimitViewer.Init(5);

        //こいこいダイアログ
        koikoiDialog = KoiKoiDialog.CreateObject(uiOnNGUIPanel.gameObject, true);
        koikoiDialog.Init(onAgariButton, onKoiKoiButton);
        // The koikoi dialog shares the turn timer viewer rather than holding its own.
        koikoiDialog.SetTimeLimit(timeLimitViewer);
        koikoiDialog.gameObject.SetActive(false);

        //カード操作ボタン(出す/キャンセル)
        System.Action takeOutAction = () => {
            CardObject card = OnInputEventGetSelectCard();
            if (card != null) OnInputEventTakeOutCard(card, card, TakeOutType.TAKEOUT_TYPE_SELECT);
        };
        selectCardActionViewer = GameSelectCardActionViewer.CreateObject(uiOnNGUIPanel.gameObject);
        selectCardActionViewer.Init(takeOutAction, takeOutAction, OnInputEventCancelSelectHandCard);

        //通信
        connector = ConnectObject.CreateObject();
        connectDialog = NGUIConnectDialog.CreateObject(uiOnNGUIPanel.gameObject);
        connectDialog.Init();
        connectDialog.SetDepth(800);

        commonDialog = CommonNGUIDialog.CreateObject(uiPanel.gameObject, false);
        commonDialog.Init(true, 0.8f);
        commonDialog.SetHitSize(UIRoot.Width, UIRoot.Height);
        commonDialog.SetDepth(100);

        //退室確認(準備パネル・メニュー・観戦バーの退室ボタンから)
        leaveConfirmDialog = GameLeaveConfirmDialog.CreateObject(uiOnNGUIPanel.gameObject);
        leaveConfirmDialog.Init();
        leaveConfirmDialog.SetDepth(100);
        // This is shared by the spectator bar and the ready panel. It dims the backdrop to 0.4
        // over 0.3s, makes the fade object hit-only so the screen behind cannot be touched, and
        // opens the confirm dialog.
        System.Action showLeaveConfirm = () => {
            nguiFade.Fade(0.4f, 0.3f, 0f);
            fadeObj.SetStateHitOnly(0.3f, 0f);
            StartCoroutine(leaveConfirmDialog.Show());
        };
        // Cancelling restores what the open dialog had blocked: the menu button, the spectator
        // bar, and the ready panel, but the panel only in READY or READY_OK.
        leaveConfirmDialog.SetOnCansel(() => {
            nguiFade.Fade(0f, 0.3f, 0f);
            fadeObj.Fade(0f, 0.3f, 0f);
            StartCoroutine(leaveConfirmDialog.Hide());
            menuButton.SetClickActionEnable(true);
            spectorViewer.SetHitEnable(true);
            if (state == State.READY || state == State.READY_OK) readyConfirmManager.SetHitEnable(true);
        });
        // Confirming the leave also hides the ready panel before moving to LEAVE_GAME.
        leaveConfirmDialog.SetOnLeave(() => {
            nguiFade.Fade(0f, 0.3f, 0f);
            StartCoroutine(leaveConfirmDialog.Hide());
            readyConfirmManager.Hide(0.3f);
            ChangeState(State.LEAVE_GAME);
        });

        //リトライ・再戦(ハンドラは StartLeaveGame で設定)
        retryConfirmDialog = GameRetryConfirmDialog.CreateObject(uiOnNGUIPanel.gameObject);
        retryConfirmDialog.Init();
        retryConfirmDialog.SetDepth(100);
        rematchConfirmDialog = GameRematchConfirmDialog.CreateObject(uiOnNGUIPanel.gameObject);
        rematchConfirmDialog.Init();
        rematchConfirmDialog.SetDepth(100);
        gameLifeViewer = GameLifeViewer.CreateObject(uiOnNGUIPanel.gameObject);
        gameLifeViewer.Init();
        gameLifeViewer.SetDepth(100);

        //メニュー
        menuDialog2 = GameMenuDialog2.CreateObject(uiOnNGUIPanel.gameObject);
        menuDialog2.Init(() => { StartCoroutine(HideGameMenuDialog()); });
        GameMenuOneButtonContainer leaveContainer = GameMenuOneButtonContainer.CreateObject(menuDialog2.gameObject);
        // The menu's leave entry closes the menu without its usual restore and opens the same
        // leave confirmation.
        leaveContainer.Init("部屋から退室", CommonNGUIButton.ImageIndex.TAISITU, () => {
            StartCoroutine(HideGameMenuDialog(false));
            StartCoroutine(leaveConfirmDialog.Show());
        });
        menuDialog2.AddContainer("leave", leaveContainer);
        menuDialog2.SetDepth(100);
        menuButton = CommonNGUIButton.CreateObject(uiPanelTop.gameObject);
        menuButton.SetLabel(CommonNGUIButton.ImageIndex.MENU);
        menuButton.transform.localPosition = new Vector3(UIRoot.Width / 2 - 80, -45, 0);
        menuButton.transform.localScale = Vector3.one * 0.75f;
        menuButton.SetSeType(SoundManager.SeType.SELECT);
        menuButton.SetClickAction(() => { StartCoroutine(ShowGameMenuDialog()); });

        //観戦者
        spectorViewer = GameSpectorViewer.CreateObject(uiPanel.gameObject);
        spectorViewer.Init(showLeaveConfirm);

        //ユーザー戦績(ユーザー情報のタップで開く)
        userRecordDialog = GameUserRecordDialog.CreateObject(uiOnNGUIPanel.gameObject);
        // The close callback re-enables the tapped user's info button only if that user still has
        // an entry in dicUserInfoObj.
        userRecordDialog.Init((string userId) => {
            nguiFade.Fade(0f, 0.3f, 0f);
            fadeObj.Fade(0f, 0.3f, 0f);
            StartCoroutine(userRecordDialog.Hide());
            if (dicUserInfoObj.ContainsKey(userId)) dicUserInfoObj[userId].SetClickActionEnable(true);
        }, (string userId) => {
            // NGは切り替え式
            if (GlobalData.instance.isNgUser(userId)) GlobalData.instance.RemoveNgUser(userId);
            else                                      GlobalData.instance.AddNgUser(userId);
            // The NG toggle updates the matching user info display only if that entry exists.
            if (dicUserInfoObj.ContainsKey(userId)) dicUserInfoObj[userId].SetNg();
        });
        userRecordDialog.SetDepth(100);

        //準備確認。準備OKで READY_OK、ひとりのマスターならコンピュータと1戦
        readyConfirmManager = GameReadyConfirmManager.CreateObject(uiOnNGUIPanel.gameObject);
        // Presses outside READY are ignored. A CPU match needs both the master role and the
        // panel's CPU target. A CPU match skips READY_OK and goes straight to SET_DATA; otherwise
        // the client waits in READY_OK.
        readyConfirmManager.Init(false, () => {
            if (state != State.READY) return;
            bool cpuFlg = PhotonNetwork.isMasterClient && readyConfirmManager.targetCpuFlg;
            cpuPlayFlg = cpuFlg;
            roundDataManager.SetNpcFlg(cpuFlg);
            ChangeState(cpuFlg ? State.SET_DATA : State.READY_OK);
        }, showLeaveConfirm);
        readyConfirmManager.SetHitEnable(false);

        //スタンプ
        stampObjectViewer = GameStampObjectViewer.CreateObject(uiOnNGUIPanel.gameObject);
        stampObjectViewer.Init();
        stampButtonViewer = GameStampButtonViewer.CreateObject(uiOnNGUIPanelBottom.gameObject);
        // ON_OFF toggles the stamp bar and CONFIG opens the selector. Any other type is shown as
        // the local user's stamp and starts the button cooldown.
        stampButtonViewer.Init((StampData.StampType stampType) => {
            if (stampType == StampData.StampType.ON_OFF)
            {
                stampButtonViewer.SetOnOff(!stampButtonViewer.onFlg);
            }
            else if (stampType == StampData.StampType.CONFIG)
            {
                StartCoroutine(ShowStampSelectViewer());
            }
            else
            {
                ViewStamp(UserData.instance.userInfo.userId, stampType, true);
                stampButtonViewer.SetCoolDown(true);
            }
        });
        stampSelectViewer = GameStampSelectDialog.CreateObject(uiOnNGUIPanel.gameObject);
        stampSelectViewer.Init((StampData.StampType stampType) => {
            // 選んだスタンプを送り、よく使うスタンプの先頭に入れる
            UserData.instance.SetStampList(stampType);
            stampButtonViewer.RefreshStamopIcon();
            ViewStamp(UserData.instance.userInfo.userId, stampType, true);
            stampButtonViewer.SetCoolDown(true);
            StartCoroutine(HideStampSelectViewer());
        }, () => { StartCoroutine(HideStampSelectViewer()); });
        stampSelectViewer.SetDepth(100);

        //デバッグ表示
        if (Debug.isDebugBuild)
        {
            debugViewFlg = true;
            // Labels are pinned 10 units from the left edge and stacked down from the top. With
            // UIRoot.Height 640, the three labels sit at y = 310, 290 and 230.
            System.Func<int, DebugLabel> createDebugLabel = (int posY) => {
                DebugLabel label = DebugLabel.CreateObject(uiOnNGUIPanel.gameObject);
                label.SetParam(DebugLabel.ParamType.PIVOT, UIWidget.Pivot.TopLeft);
                label.SetParam(DebugLabel.ParamType.POS, new Vector3(10 - UIRoot.Width / 2, posY, 0));
                label.SetParam(DebugLabel.ParamType.SIZE, 16);
                label.SetParam(DebugLabel.ParamType.WIDTH, UIRoot.Width - 20);
                label.SetParam(DebugLabel.ParamType.HEIGHT, 60);
                return label;
            };
            debugStateLabel = createDebugLabel(UIRoot.Height / 2 - 10);
            debugCPLabel = createDebugLabel(UIRoot.Height / 2 - 30);
            debugPhotonInfoLabel = createDebugLabel(UIRoot.Height / 2 - 90);
        }

        //ルームに入った状態から始める
        yield return StartCoroutine(roundEffect.StartRoundNextAnimetion(1, nowBgSp, nextBgSp));
        RPCManager.instance.pgm.Init();
        yield return StartCoroutine(Fade(0f, 0.5f));

        // canUpdateFlg is set before ChangeState, and StartState then clears it again for the next
        // coroutine.
        canUpdateFlg = true;
        ChangeState(State.CONNECT_IN_ROOM);
    }

    /// <summary>
    /// Dims the screen to 0.4 unless a fade is already on, shows the connect dialog if it is
    /// hidden, and sends the room-entry request. It polls isDone every 0.1s.
    /// CheckConnectResponseError receives CHECK_STATE, and its result is the state the flow moves
    /// to.
    /// </summary>
    IEnumerator StartConnectInRoom()
    {
        if (fadeObj.isFadeOn() == false) fadeObj.Fade(0.4f, 0.3f);

        if (connectDialog.gameObject.activeSelf == false) yield return StartCoroutine(connectDialog.Show(0.5f));

        connector.Init(ConnectObject.ConnectType.IN_ROOM);

        connector.SetTypeFormData("appver", 3);
        // The gt value is looked up by game mode and then by round type, so both must have entries
        // in CONNECT_SEND_ROUND_TYPE.
        connector.SetTypeFormData("gt", Constants.CONNECT_SEND_ROUND_TYPE[GlobalData.instance.gameMode][roundDataManager.roundType]);

        connector.Connect(3);

        while (connector.isDone == false)
        {
            yield return new WaitForSeconds(0.1f);
        }

        State nextState = CheckConnectResponseError(State.CHECK_STATE);

        yield return StartCoroutine(connectDialog.Hide(0.5f));

        PhotonGameManager pgm = RPCManager.instance.pgm;
        // The player state is set to IN_ROOM only when local player data exists. The state change
        // still happens when it does not.
        if (pgm.myPlayerData != null)
        {
            pgm.myPlayerData.ChangeState(GamePlayerData.State.IN_ROOM, true);
        }

        canUpdateFlg = true;
        ChangeState(nextState);
    }

    /// <summary>
    /// Resets the match for a fresh check: the CPU flag goes off, counter events are reset, any
    /// open card action panel is hidden by its current mode, and every card returns to the deck.
    /// The waiting dialog is shown only if it is not already up.
    /// </summary>
    IEnumerator StartCheckState()
    {
        if (fadeObj.isFadeOn() == false) fadeObj.Fade(0.4f, 0.3f);

        cpuPlayFlg = false;

        CounterEventManager.instance.Init();

        switch (selectCardActionViewer.state)
        {
            case GameSelectCardActionViewer.State.HAND_SELECT:
                {
                    StartCoroutine(selectCardActionViewer.HideHandAction());
                    break;
                }
            case GameSelectCardActionViewer.State.DECK_SELECT:
                {
                    StartCoroutine(selectCardActionViewer.HideDeckAction());
                    break;
                }
            case GameSelectCardActionViewer.State.ENEMY_PLAY:
                {
                    StartCoroutine(selectCardActionViewer.HideEnemyAction());
                    break;
                }
        }

        MoveAllCard2Deck(false);

        if(!commonDialog.showFlg)
        {
            commonDialog.SetSize(COMMON_DIALOG_WIDTH, COMMON_DIALOG_HEIGHT);
            yield return StartCoroutine(commonDialog.ShowCoroutine(0.3f, "部屋情報の取得中です\n少々お待ち下さい。"));
            yield return new WaitForSeconds(0.5f);
        }
        
        canUpdateFlg = true;
        // playerSelectFlg later decides the master's CPU target in StartReady, and StartSetData
        // clears it.
        playerSelectFlg = true;
        playerEntoryFlg = true;
    }

    /// <summary>
    /// Waits 0.3s only when the common dialog or the fade actually had to be hidden, then shows the
    /// ready panel. Only the master client can have a CPU target, taken from playerSelectFlg; every
    /// other client gets false.
    /// </summary>
    IEnumerator StartReady()
    {
        SendPlayerCustomProperties();

        //コモンダイアログの表示
        bool waitFlg = false;
        if (commonDialog.showFlg)
        {
            commonDialog.Hide(0.3f);
            waitFlg = true;
        }

        if (fadeObj.isFadeOn())
        {
            fadeObj.Fade(0.0f, 0.3f);
            waitFlg = true;
        }

        if (waitFlg) yield return new WaitForSeconds(0.3f);

        //ここで制限時間のスプライトの表示
        
        readyConfirmManager.SetIsPlayer(RPCManager.instance.pgm.myPlayerData.isPlayer());
        if (PhotonNetwork.isMasterClient) readyConfirmManager.SetTargetCpuFlg(playerSelectFlg);
        else                              readyConfirmManager.SetTargetCpuFlg(false);
        readyConfirmManager.SetReadyOk(false);
        readyConfirmManager.Show(0.3f);
        yield return new WaitForSeconds(0.4f);
        
        canUpdateFlg = true;
    }

    /// <summary>
    /// Marks the panel as ready and removes its time limit. The custom properties are sent first so
    /// other clients can see the updated state.
    /// </summary>
    IEnumerator StartReadyOk()
    {
        SendPlayerCustomProperties();

        readyConfirmManager.SetReadyOk(true);
        readyConfirmManager.HideTimeLimit();
        yield return new WaitForSeconds(0.3f);
        
        canUpdateFlg = true;
    }

    /// <summary>
    /// Resets turnNum to 0 and closes the ready panel. The master makes no request here. A
    /// non-master player requests start data for the current round, and a spectator requests the
    /// full game data, each behind a waiting dialog.
    /// </summary>
    IEnumerator StartSetData()
    {
        playerSelectFlg = false;
        SendPlayerCustomProperties();

        readyConfirmManager.Hide(0.3f,true);
        yield return new WaitForSeconds(0.3f);

        turnNum = 0;
        PhotonGameManager pgm = RPCManager.instance.pgm;
        GamePlayerData myPlayerData = pgm.myPlayerData;

        if (PhotonNetwork.isMasterClient)
        {
        }
        else
        {
            if (myPlayerData.isPlayer())
            {
                yield return StartCoroutine(commonDialog.ShowCoroutine(0.3f, "対戦情報を取得中です\n少々お待ち下さい"));
                //ゲームノードをリクエスト
                pgm.SendRPCRequestGameStartData(roundDataManager.round);
            }
            else if (myPlayerData.isSpectator())
            {
                yield return StartCoroutine( commonDialog.ShowCoroutine(0.3f, "対戦情報を取得中です\n少々お待ち下さい"));
                //ゲームノードをリクエスト
                pgm.SendRPCRequestGameData();
            }
        }

        canUpdateFlg = true;
    }

    IEnumerator StartViewParent()
    {
        GamePlayerData myPlayerData = RPCManager.instance.pgm.myPlayerData;

        // Non-players, and a client without player data, skip the parent message and go straight
        // to DEAL.
        if (myPlayerData == null || myPlayerData.isPlayer() == false)
        {
            ChangeState(State.DEAL);
            yield break;
        }

        if (fadeObj.isFadeOn() == false) fadeObj.Fade(0.4f, 0.3f);

        string msg = string.Empty;
        // The message depends on whether the local user ID equals the round's startUserId in the
        // progress data for this round.
        if (myPlayerData.userId.Equals(GameProgressDataManager.instance.GetData(roundDataManager.round).startUserId)) 
        {
            msg = PARENT_SELECT_MSG_PARENT;
        }
        else
        {
            msg = PARENT_SELECT_MSG_CHILD;
        }

        commonDialog.SetSize(COMMON_DIALOG_WIDTH, COMMON_DIALOG_HEIGHT);
        // The dialog hides itself after PARENT_SELECT_DIALOG_VIEW_TIME; its callback then moves the flow to DEAL.
        commonDialog.SetUpdateHideTimer(PARENT_SELECT_DIALOG_VIEW_TIME);

        // The callback removes the fade, hides the dialog and moves to DEAL. canUpdateFlg is set
        // only after the show coroutine returns.
        yield return StartCoroutine(commonDialog.ShowCoroutine(0.3f, msg, () =>
        {
            fadeObj.Fade(0.0f, 0.3f);
            commonDialog.Hide(0.3f);
            ChangeState(State.DEAL);
        }));

        canUpdateFlg = true;
    }

    /// <summary>
    /// Hides the common dialog and its fade only if the dialog is showing, then changes state.
    /// canUpdateFlg is left to the next state's coroutine.
    /// </summary>
    IEnumerator StartHideCommonDialog(State nextState)
    {
        if(commonDialog.showFlg)
        {
            fadeObj.Fade(0.0f, 0.3f);
            yield return StartCoroutine(commonDialog.HideCoroutine(0.3f));
        }

        ChangeState(nextState);
    }

    /// <summary>
    /// Spectators and CPU matches skip the server call and go straight to DEAL, which also skips
    /// VIEW_PARENT. A seated player in a human match sends the start request with the opponent's ID
    /// and then moves to the state CheckConnectResponseError returns for VIEW_PARENT.
    /// </summary>
    IEnumerator StartConnectGameStart()
    {
        GamePlayerData myPlayer = RPCManager.instance.pgm.myPlayerData;
        GamePlayerData player1 = RPCManager.instance.pgm.playerData1;
        GamePlayerData player2 = RPCManager.instance.pgm.playerData2;
        

        if (myPlayer.isPlayer() == false)
        {
            canUpdateFlg = true;
            ChangeState(State.DEAL);
            yield break;
        }

        if (cpuPlayFlg == true)
        {
            canUpdateFlg = true;
            ChangeState(State.DEAL);
            yield break;
        }

        if (connectDialog.gameObject.activeSelf == false) yield return StartCoroutine(connectDialog.Show(0.5f));

        connector.Init(ConnectObject.ConnectType.START_GAME);

        connector.SetTypeFormData("appver", 3);
        connector.SetTypeFormData("gt", Constants.CONNECT_SEND_ROUND_TYPE[GlobalData.instance.gameMode][roundDataManager.roundType]);

        // oppid is always the other seat. If the local user is player1, player2's ID is sent;
        // otherwise player1's ID is sent.
        if (UserData.instance.userInfo.userId.Equals(player1.userId)) connector.SetTypeFormData("oppid", player2.userId);
        else                                                          connector.SetTypeFormData("oppid", player1.userId);

        connector.Connect(3);

        while (connector.isDone == false)
        {
            yield return new WaitForSeconds(0.1f);
        }

        State nextState = CheckConnectResponseError(State.VIEW_PARENT);

        yield return StartCoroutine(connectDialog.Hide(0.5f));

        GameSendCycleObject.instance.SetSendEnable(true);
        // PhotonNetwork.room must be non-null here because its name is read directly.
        GameBattleSaveData.instance.SetLastGameData(PhotonNetwork.room.name, GlobalData.instance.gameMode);

        // In ONLINE mode, the temporary value for the current round type is written into stored
        // data for that type. A missing temp value is stored as 0, and a present one is unboxed
        // with (int), so it must be a boxed int.
        if (GlobalData.instance.gameMode == Constants.GameMode.ONLINE)
        {
            GameCommonData commonData = GameCommonDataManager.instance.GetMyGameCommonData();

            object tmp = null;
            int val = 0;

            switch (roundDataManager.roundType)
            {
                case Constants.RoundType.ROUND_3:
                    tmp = commonData.GetTmpData(GameCommonData.Type.ONLINE_PLAY_ROUND_MODE_3);
                    val = tmp == null ? 0 : (int)tmp;
                    commonData.SetData(GameCommonData.Type.ONLINE_PLAY_ROUND_MODE_3, val, true);
                    break;
                case Constants.RoundType.ROUND_6:
                    tmp = commonData.GetTmpData(GameCommonData.Type.ONLINE_PLAY_ROUND_MODE_6);
                    val = tmp == null ? 0 : (int)tmp;
                    commonData.SetData(GameCommonData.Type.ONLINE_PLAY_ROUND_MODE_6, val, true);
                    break;
                case Constants.RoundType.ROUND_12:
                    tmp = commonData.GetTmpData(GameCommonData.Type.ONLINE_PLAY_ROUND_MODE_12);
                    val = tmp == null ? 0 : (int)tmp;
                    commonData.SetData(GameCommonData.Type.ONLINE_PLAY_ROUND_MODE_12, val, true);
                    break;
            }
        }

        canUpdateFlg = true;
        // gamePlayFlg is set only on this server-confirmed path, not on the spectator and CPU
        // early exits above.
        gamePlayFlg = true;
        ChangeState(nextState);
    }
    #endregion
}
