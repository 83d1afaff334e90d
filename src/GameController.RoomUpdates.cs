/*
 * Keeps the room in step each frame for the card game controller: it handles players who have
 * left, answers or applies Photon messages depending on whether this client is the master, keeps
 * one user info panel per room member, and chooses the spectator bars and the ad banner.
 * UpdateCheckState, UpdateReady and UpdateSetData move the controller from role check through the
 * ready confirmation to the start of a round. Every update method takes the same receiveDataList
 * and adds the entries it handled to a shared removeReceiveDataList. UpdateAfterCommon passes that
 * list once to pgm.RemoveReceiveData. Entries that no one handled are not removed and can be
 * checked again later.
 */
using UnityEngine;
using static Constants;
using System.Collections.Generic;
using System;
using Zensatra.Ad;

public partial class GameController : Photon.MonoBehaviour, GameInputManager.InputEventListner
{
    #region Update Function

    /// <summary>
    /// Runs in stages: leave handling, then handling of received data, then panel cleanup, panel
    /// creation and roles, then the room count check, then removal of used received data, then the
    /// error timeout, then debug labels. removeReceiveDataList may already hold entries added by an
    /// earlier update method such as UpdateSetData. Only entries added before this method reaches
    /// the removal stage are removed this frame.
    /// </summary>
    private void UpdateAfterCommon(List<PhotonGameManager.ReceiveData> receiveDataList, List<PhotonGameManager.ReceiveData> removeReceiveDataList)
    {
        PhotonGameManager pgm = RPCManager.instance.pgm;
        GamePlayerData gamePlayerData = pgm.myPlayerData;
        GamePlayerData gamePlayerData1 = pgm.playerData1;
        GamePlayerData gamePlayerData2 = pgm.playerData2;
        GameMode gameMode = GlobalData.instance.gameMode;

        ///////// ルーム内退出処理

        List<GamePlayerData> list = pgm.GetGamePlayerDataList();
        // Counted before any player is removed below. The room count check compares it with a
        // fresh count to see whether the room dropped to one player this frame.
        int pNum = list.Count; //対戦プレイヤー数

        // Only the master acts on leave flags in this loop. On other clients, flagged players are
        // left as they are and only their panels are updated later.
        foreach (GamePlayerData tmpPlayerData in list)
        {
            if (!tmpPlayerData.leaveFlg)
            {
                continue;
            }

            // マスタークライアントである場合
            if (PhotonNetwork.isMasterClient)
            {
                // 対戦プレイヤー
                if (tmpPlayerData.isPlayer())
                {
                    // When isPlayerLeaveTiming() is false, a departed opponent is only marked as
                    // away so they can come back. When it is true (the result screen, per the
                    // comment below), the opponent is removed from the game.
                    if (!this.isPlayerLeaveTiming())
                    {
                        // 離席フラグが立っていない場合
                        if (!this.dicPlayerLeaveFlg.ContainsKey(tmpPlayerData.userId) || !this.dicPlayerLeaveFlg[tmpPlayerData.userId])
                        {
                            // キーがあるなら書き換え
                            if (this.dicPlayerLeaveFlg.ContainsKey(tmpPlayerData.userId))
                            {
                                this.dicPlayerLeaveFlg[tmpPlayerData.userId] = true;
                            }
                            // 無いなら追加
                            else
                            {
                                // The panel is dimmed only when the key is new. The branch above,
                                // which overwrites an existing false entry, does not call SetDark.
                                this.dicPlayerLeaveFlg.Add(tmpPlayerData.userId, true);

                                // ユーザ情報オブジェクトが存在するなら
                                if (this.dicUserInfoObj.ContainsKey(tmpPlayerData.userId))
                                {
                                    this.dicUserInfoObj[tmpPlayerData.userId].SetDark(true);
                                }
                            }

                            // 離席フラグを送信する
                            pgm.SendRPCSetLeaveFlg(tmpPlayerData.userId, true);
                        }
                    }
                    // リザルト表示中であれば退出処理
                    else if (pgm.RemoveGamePlayer(tmpPlayerData))
                    {
                        pgm.SendRPCLeavePlayer(tmpPlayerData.userId);
                    }
                }
                // 観戦者/待機プレイヤー
                else
                {
                    // ルーム選択権付与リストの中に入っているなら退室しない
                    if (pgm.dicReturnRoomPlayer.ContainsKey(tmpPlayerData.userId))
                    {
                        continue;
                    }

                    // プレイヤーデータを削除できた場合処理を行う
                    if (pgm.RemoveGamePlayer(tmpPlayerData))
                    {
                        pgm.SendRPCLeavePlayer(tmpPlayerData.userId);
                    }
                }
            }
        }

        //////// データ受信（マスタークライアント用）

        // マスタークライアント側である場合
        if (PhotonNetwork.isMasterClient)
        {
            // 受け取ったデータをチェックし必要な送信を行う
            foreach (var receivData in receiveDataList)
            {
                // ゲーム情報要望
                if (receivData.key == PhotonGameManager.ReceiveDataKey.REQ_GAME_START_DATA)
                {
                    // Both values stay 0 unless the payload contains them. They must be read in
                    // this order, round first and then the Photon player id, to match the data
                    // that was written.
                    int round = 0;
                    int targetPlayerId = 0;

                    // 逆シリアライズ
                    Util.Desirialize((string)receivData.data, (r) =>
                    {
                        round = r.ReadInt32();
                        targetPlayerId = r.ReadInt32();
                    });

                    // プレイヤーデータの取得
                    var targetPlayerData = pgm.GetGamePlayerFromPhotonPlayerId(targetPlayerId);
                    // An unknown Photon id leaves the entry out of removeReceiveDataList, so it is
                    // not removed this frame.
                    if (targetPlayerData != null)
                    {
                        // A requester marked as away is a returning player. Only two states act on
                        // the request: the result screen sends them out of the room as a loss, and
                        // this client's hand card selection resyncs them. In any other state the
                        // entry is kept and checked again on a later frame.
                        if (dicPlayerLeaveFlg.ContainsKey(targetPlayerData.userId) && dicPlayerLeaveFlg[targetPlayerData.userId])
                        {
                            // リザルト中であれば退室処理
                            if (this.state == State.GAME_RESULT)
                            {
                                pgm.SendRPCLosePlayerLeaveRoom(targetPlayerData.userId);

                                removeReceiveDataList.Add(receivData);
                            }
                            // カード選択中であれば復帰処理
                            else if (this.state == State.MY_TURN && this.turnState == TurnState.HAND_CARD_SELECT)
                            {
                                // The full current game state, not just the round start data. An
                                // empty result keeps the request queued for another try.
                                string buf = this.GetSendGameData(false);
                                if (!string.IsNullOrEmpty(buf))
                                {
                                    // 送信
                                    pgm.SendRPCGameData(targetPlayerId, buf);

                                    // ユーザ情報オブジェクトが存在するなら
                                    if (this.dicUserInfoObj.ContainsKey(targetPlayerData.userId))
                                    {
                                        this.dicUserInfoObj[targetPlayerData.userId].SetDark(false);
                                    }

                                    // 送信完了なら消しておく
                                    removeReceiveDataList.Add(receivData);

                                    // 離席者リストから削除する
                                    this.dicPlayerLeaveFlg.Remove(targetPlayerData.userId);
                                    // The flag is cleared locally and also broadcast with false,
                                    // so other clients remove the player from their own away
                                    // dictionaries and undim the panel.
                                    targetPlayerData.leaveFlg = false;
                                    pgm.SendRPCSetLeaveFlg(targetPlayerData.userId, false);

                                }
                            }
                        }
                        else
                        {
                            // ラウンドデータを送信する
                            var buf = GameProgressDataManager.instance.CreateSendStartGameDeta(round);
                            if (!string.IsNullOrEmpty(buf))
                            {
                                // 送信
                                pgm.SendRPCSendGameStartData(targetPlayerId, buf);

                                // 送信完了なら消しておく
                                removeReceiveDataList.Add(receivData);
                            }
                        }
                    }
                }
            }
        }
        // マスタークライアントではない
        else
        {
            // 受け取ったデータをチェックし必要な処理を行う
            foreach (var receivData in receiveDataList)
            {
                // 離席フラグ受信
                if (receivData.key == PhotonGameManager.ReceiveDataKey.SEND_SET_LEAVE_FLG)
                {
                    // Non-master clients follow the master's away flags. The payload is the user
                    // id string followed by a boolean, and it is read in that order.
                    string targetPlayerUserId = string.Empty;
                    bool leaveFlg = false;

                    // 逆シリアライズ
                    Util.Desirialize((string)receivData.data, (r) =>
                    {
                        targetPlayerUserId = r.ReadString();
                        leaveFlg = r.ReadBoolean();
                    });

                    // The flag is stored on the player data when the player is known. The
                    // dictionary and panel below are updated even when the player is not known.
                    GamePlayerData player = pgm.GetGamePlayerFromUserId(targetPlayerUserId);
                    if (player != null)
                        player.leaveFlg = leaveFlg;

                    // On non-master clients the dictionary only holds true values. A false flag
                    // deletes the key instead of storing false.
                    if (this.dicPlayerLeaveFlg.ContainsKey(targetPlayerUserId))
                    {
                        // フラグに応じて書き換え
                        if (leaveFlg)
                        {
                            this.dicPlayerLeaveFlg[targetPlayerUserId] = true;
                        }
                        else
                        {
                            this.dicPlayerLeaveFlg.Remove(targetPlayerUserId);
                        }
                    }
                    // 無いなら
                    else if (leaveFlg)
                    {
                        this.dicPlayerLeaveFlg.Add(targetPlayerUserId, true);
                    }

                    // ユーザ情報オブジェクトが存在するなら
                    if (this.dicUserInfoObj.ContainsKey(targetPlayerUserId))
                    {
                        // The panel is dimmed while the player is away and lit again when the flag
                        // is cleared.
                        this.dicUserInfoObj[targetPlayerUserId].SetDark(leaveFlg);
                    }

                    // 処理完了なら削除
                    removeReceiveDataList.Add(receivData);
                }
                // ルーム退出命令受信（負け扱いで退出）
                else if (receivData.key == PhotonGameManager.ReceiveDataKey.SEND_LOSE_LEAVE_ROOM)
                {
                    // 対戦終了処理を行う
                    this.CleanGame();

                    // 対戦終了メッセージ表示
                    this.commonDialog.SetMessage(LEAVE_MSG_FORCE_LOSE);
                    // The message dialog hides itself after 2 seconds.
                    this.commonDialog.SetUpdateHideTimer(2.0f);

                    // The end state must be set before switching to VIEW_MESSAGE, which reads it
                    // to know where to go once the message is done.
                    this.messegeViewEndState = State.LEAVE_GAME;
                    ChangeState(State.VIEW_MESSAGE);

                    // 処理完了なら消しておく
                    removeReceiveDataList.Add(receivData);
                }
            }
        }

        /////// 不要なユーザ情報オブジェクトの削除

        List<string> removeIdList = new List<string>();
        // The ids are collected first and removed in a second loop. Removing from a Dictionary
        // while enumerating its Keys throws InvalidOperationException.
        foreach (string userId in dicUserInfoObj.Keys)
        {
            if (pgm.GetGamePlayerFromUserId(userId) == null)
            {
                removeIdList.Add(userId);
            }
        }
        foreach (string userId in removeIdList)
        {
            this.dicUserInfoObj[userId].Destroy();
            this.dicUserInfoObj.Remove(userId);
        }

        ////////

        list = pgm.GetGamePlayerDataList();

        // 酷い計算方法だが　ID 順にする
        List<GamePlayerData> spectorModeList = list;
        // spectorModeList is the same List object as list, so this sorts list itself in place by
        // ascending Photon id (for example 3,1,2 becomes 1,2,3). The loops below therefore go
        // through players in Photon id order.
        spectorModeList.Sort((a, b) => a.photonPlayerId - b.photonPlayerId);

        // Spectators in Photon id order. It is used to report the spectator count and this
        // client's position among them.
        List<GamePlayerData> spectorList = new List<GamePlayerData>();

        foreach (var tmpPlayerData in list)
        {
            // ユーザーのインフォパネルが無いなら作る
            if (!this.dicUserInfoObj.ContainsKey(tmpPlayerData.userId))
            {
                // If no UserInfoData exists for this user yet, no panel is made now. The check
                // repeats on later frames until the data is available.
                UserInfoData tmpUserInfoData = UserInfoData.GetUserInfo(tmpPlayerData.userId);
                if (tmpUserInfoData != null)
                {
                    var userInfoObj = GameUserInfoObject.CreateObject(this.uiPanel.gameObject);
                    userInfoObj.Init(tmpUserInfoData, GameUserInfoObject.Type.NONE);
                    userInfoObj.SetDepth(5);

                    // The handler captures this panel. A click opens the record dialog for the
                    // clicked user and turns off further clicks on the panel.
                    userInfoObj.SetClickAction((userId) =>
                    {
                        // CPU のものは無視
                        if ("-2".Equals(userId))
                        {
                            return;
                        }

                        UserInfoData selectUserInfoData = UserInfoData.GetUserInfo(userId);
                        if (selectUserInfoData != null)
                        {
                            userInfoObj.SetClickActionEnable(false);

                            this.nguiFade.Fade(0.4f, 0.3f, 0);
                            this.fadeObj.SetStateHitOnly(0.3f);
                            SoundManager.instance.PlaySe(SoundManager.SeType.SELECT);

                            this.userRecordDialog.SetUser(selectUserInfoData);
                            StartCoroutine(this.userRecordDialog.Show());
                        }
                    });

                    this.dicUserInfoObj.Add(tmpPlayerData.userId, userInfoObj);
                }
            }

            // 念のため 観戦者 or 待機か確認
            if (tmpPlayerData.isSpectator())
            {
                spectorList.Add(tmpPlayerData);
            }
        }

        // 観戦者リストに何かしらが入っているなら更新処理をする
        if (spectorList.Count > 0)
        {
            // The position is 1-based. For spectators [A, B, C] with this client as B, IndexOf
            // gives 1 and the viewer gets 2. If this client is not a spectator, IndexOf returns -1
            // and 0 is passed.
            spectorViewer.SetSpectorNum(spectorList.Count, spectorList.IndexOf(gamePlayerData) + 1);
        }

        // Counts panels shown as spectators. The post-increment also gives each spectator panel
        // its slot: the first gets 0, the second 1, and so on. A waiting player whose panel still
        // shows a spectator type also adds one.
        int waitSpectorNum = 0;

        // 自分のデータが無いなら観戦の null モードからスタート
        if (gamePlayerData == null)
        {
            foreach (var userInfoObj in this.dicUserInfoObj.Values)
            {
                userInfoObj.SetUserType(GameUserInfoObject.Type.NONE);
            }

            this.StartCoroutine(spectorViewer.HideTop());
            this.StartCoroutine(spectorViewer.HideBottom());

			if (AdManager.instance.visible)
            {
				AdManager.instance.SetVisible(false);
			}
        }
        // 自分が対戦者 
        else if (gamePlayerData.isPlayer())
        {
			foreach (var tmpPlayerData in list)
			{
                if (!this.dicUserInfoObj.ContainsKey(tmpPlayerData.userId))
                {
                    continue;
                }
                    
                var userInfoObj = this.dicUserInfoObj[tmpPlayerData.userId];
                
                // バグ対策
                // どっちかのプレイヤーデータが null な無いなら＆タイミングずれしたらフェード更新処理入れなきゃ
                if (tmpPlayerData == null)
				{
					userInfoObj.SetUserType(GameUserInfoObject.Type.NONE);
				}
                else
                {
                    // 対戦プレイヤー
                    if (tmpPlayerData.isPlayer())
                    {
                        // 自分
                        if (gamePlayerData.userId.Equals(tmpPlayerData.userId))
                        {
                            userInfoObj.SetUserType(GameUserInfoObject.Type.MY);
                        }
                        // 相手
                        else
                        {
                            userInfoObj.SetUserType(GameUserInfoObject.Type.ENEMY);
                        }

                        // The mark goes only to the player whose userId equals startUserId of the
                        // current round's progress data. With no data or an empty id, every player
                        // panel is unmarked.
                        GameProgressRoundData data = GameProgressDataManager.instance.GetData(this.roundDataManager.round);
                        if(data != null && !string.IsNullOrEmpty(data.startUserId) && data.startUserId.Equals(tmpPlayerData.userId))
                        {
                            userInfoObj.SetParent(true);
                        }
                        else
                        {
                            userInfoObj.SetParent(false);
                        }
                    }
                    // 観戦プレイヤー
                    else if (tmpPlayerData.isSpectator())
                    {
                        // 数を加算しつつユーザータイプを観戦に切り替える
                        userInfoObj.SetUserType(GameUserInfoObject.Type.PLAYER_SPECTOR, waitSpectorNum++);

                        userInfoObj.SetParent(false);
                    }
                    // Wait プレイヤー
                    else if (tmpPlayerData.isWait())
                    {
                        // 今の情報が観戦者ならカウントを加算する
                        GameUserInfoObject.Type type = userInfoObj.GetUserType();
                        // A waiting player whose panel still shows a spectator type keeps the
                        // count going. For example, one spectator plus one waiting player with a
                        // PLAYER_SPECTOR panel gives 2, and that panel is then reset to NONE.
                        if (type == GameUserInfoObject.Type.PLAYER_SPECTOR || type == GameUserInfoObject.Type.SPECTOR_SPECTOR)
                        {
                            waitSpectorNum++;
                        }

                        userInfoObj.SetUserType(GameUserInfoObject.Type.NONE);
                    }
                    // 不正なプレイヤー（ゲームのプレイヤーが来てしまった時用）
                    else
                    {
						// ルーム選択権付与リストの中に入っているなら不正扱いにしない
						if (pgm.dicReturnRoomPlayer.ContainsKey(userInfoObj.userInfo.userId))
						{
							continue;
						}

						userInfoObj.SetUserType(GameUserInfoObject.Type.NONE);
                    }
                } 
            }

			// For a player, spectator panels show the top bar and hide the ad. With no spectators
			// both bars are hidden and the ad is shown.
			if (waitSpectorNum > 0)
            {
				this.StartCoroutine(spectorViewer.ShowTop());
				this.StartCoroutine(spectorViewer.HideBottom());

				if (AdManager.instance.visible)
                {
					AdManager.instance.SetVisible(false);
				}
			}
            else
            {
				this.StartCoroutine(spectorViewer.HideTop());
				this.StartCoroutine(spectorViewer.HideBottom());

				if (!AdManager.instance.visible)
                {
					AdManager.instance.SetVisible(true);
				}
			}
		}
        // 自分が観戦モード
        else if (gamePlayerData.isSpectator())
        {
            foreach (var tmpPlayerData in list)
            {
                if (!this.dicUserInfoObj.ContainsKey(tmpPlayerData.userId))
                {
                    continue;
                }
                  
				var userInfoObj = this.dicUserInfoObj[tmpPlayerData.userId];
                
                // バグ対策
                // どっちかのプレイヤーデータが null なら＆タイミングずれしたらフェード更新処理入れなきゃ
                if (tmpPlayerData == null)
                {
					userInfoObj.SetUserType(GameUserInfoObject.Type.NONE);
				}
                else
                {
					// 対戦プレイヤー
					if (tmpPlayerData.isPlayer())
					{
						// プレイヤー 1 =「自分」でないくてを相手
						if (gamePlayerData1 != null && gamePlayerData1.userId.Equals(tmpPlayerData.userId))
						{
							userInfoObj.SetUserType(GameUserInfoObject.Type.ENEMY);
						}

						// プレイヤー 2 =「自分」でないくてを相手
						else if (gamePlayerData2 != null && gamePlayerData2.userId.Equals(tmpPlayerData.userId))
						{
							userInfoObj.SetUserType(GameUserInfoObject.Type.MY);
						}
						else
						{
							userInfoObj.SetUserType(GameUserInfoObject.Type.NONE);
						}


						GameProgressRoundData data = GameProgressDataManager.instance.GetData(this.roundDataManager.round);
						if (data != null && !string.IsNullOrEmpty(data.startUserId) && data.startUserId.Equals(tmpPlayerData.userId))
						{
							userInfoObj.SetParent(true);
						}
						else
						{
							userInfoObj.SetParent(false);
						}
					}
					// 観戦プレイヤー
					else if (tmpPlayerData.isSpectator())
					{
						// 数を加算しつつユーザータイプを観戦に切り替える
						userInfoObj.SetUserType(GameUserInfoObject.Type.SPECTOR_SPECTOR, waitSpectorNum++);
						userInfoObj.SetParent(false);
					}
					// 待機プレイヤー
					else if (tmpPlayerData.isWait())
					{
						// 今の情報が観戦者ならカウントを加算する
						GameUserInfoObject.Type type = userInfoObj.GetUserType();
						if (type == GameUserInfoObject.Type.PLAYER_SPECTOR || type == GameUserInfoObject.Type.SPECTOR_SPECTOR)
						{
							waitSpectorNum++;
						}
					}
					// 不正なプレイヤー（ゲームのプレイヤーが来てしまった時用）
					else
					{
						// ルーム選択権付与リストの中に入っているなら不正扱いにしない
						if (pgm.dicReturnRoomPlayer.ContainsKey(userInfoObj.userInfo.userId))
						{
							continue;
						}

						userInfoObj.SetUserType(GameUserInfoObject.Type.NONE);
					}
				}
            }

            // For a spectator, spectator panels show the bottom bar instead of the top one. The ad
            // is shown whether or not spectators are present.
            if (waitSpectorNum > 0)
            {
                this.StartCoroutine(spectorViewer.HideTop());
                this.StartCoroutine(spectorViewer.ShowBottom());

				if (!AdManager.instance.visible)
				{
					AdManager.instance.SetVisible(true);
				}
			}
            else
            {
                this.StartCoroutine(spectorViewer.HideTop());
                this.StartCoroutine(spectorViewer.HideBottom());

				if (!AdManager.instance.visible)
				{
					AdManager.instance.SetVisible(true);
				}
			}
        }
        // 待機プレイヤー以外
        else if (!gamePlayerData.isWait())
        {
			foreach (var userInfoObj in this.dicUserInfoObj.Values)
			{
				userInfoObj.SetUserType(GameUserInfoObject.Type.NONE);
			}
		}

        ///////// ルーム内人数チェック

        // マスタークライアントであり、オンライン対戦モードの場合にプレイヤー数が対戦してない or 1 人になった場合がある
        if (PhotonNetwork.isMasterClient && GlobalData.instance.gameMode == GameMode.ONLINE)
        {
            int num = pgm.GetGamePlayerDataList().Count;
            if (cpuPlayFlg)
            {
                pNum--;
                num--;
            }

            // 1 戦以上行っている 且つ残り 1 人以下になった場合
            if (pNum >= 2 && num <= 1)
            {
                this.InitOnlineRoomCustomProperties();
            }
        }

        //////// 使用済 Receiveデータの削除

        if (removeReceiveDataList.Count > 0)
        {
            // Removal happens once per frame with every entry handled so far. In debug builds each
            // entry except PUSH_STAMP is logged.
            pgm.RemoveReceiveData(removeReceiveDataList);
            if (Debug.isDebugBuild)
            {
                foreach (var receivData in removeReceiveDataList)
                {
                    if (receivData.key != PhotonGameManager.ReceiveDataKey.PUSH_STAMP)
                    {
                        DebugProgressInfo.instance.AppendLine("[Exec ReceiveData] key:" + receivData.key + " val:" + receivData.data, true);
                    }
                }
            }
        }

		// The stuck-state timer is only checked in games that are not against the CPU. When it
		// runs out, the client shows a message and leaves for the lobby.
		if (!cpuPlayFlg)
		{
			if (this.stateHoldErrorTimeChecker != null && this.stateHoldErrorTimeChecker.isTimeOver(true))
			{
				string leaveMessage = "通信データにエラーが\n発生したため\nロビーに戻ります。";
				// During a turn or at game end, dataBagLeaveFlg is set and the message adds that
				// no life is used and the win streak is kept.
				if (this.state == State.MY_TURN || this.state == State.ENEMY_TURN || this.state == State.GAME_END)
				{
					this.dataBagLeaveFlg = true;
					leaveMessage += "\n\nライフの消費はありません" + "\n連勝数も保持されます。";
				}

				// The fade is started only if it is not already on, so an existing fade is not
				// started again.
				if (!this.fadeObj.isFadeOn())
				{
					this.fadeObj.Fade(0.4f, 0.3f);
				}
				// No auto-hide timer is set here, unlike the forced-loss message above.
				this.commonDialog.SetMessage(leaveMessage);

				this.messegeViewEndState = State.LEAVE_GAME;
				ChangeState(State.VIEW_MESSAGE);
			}
		}


        ///////// デバッグ情報

        if (Debug.isDebugBuild)
        {
            // All three labels must exist. When debugViewFlg is off, their text is cleared
            // instead.
            if (this.debugStateLabel != null &&
                this.debugCPLabel != null &&
                this.debugPhotonInfoLabel != null)
            {
                if (this.debugViewFlg)
                {
                    this.debugStateLabel.SetParam(DebugLabel.ParamType.TEXT,
                        "state:" + this.state + " turnState:" + this.turnState + " gameTransactionId:" + pgm.gameTransactionId +
                        " round:" + (this.roundDataManager == null ? 0 : this.roundDataManager.round) +
                        " turnNum:" + this.turnNum +
                        " receiveCnt:" + receiveDataList.Count +
                        " cpuPlayFlg:" + cpuPlayFlg +
                        " canUpdateFlg:" + canUpdateFlg +
                        " canProcyFlg:" + canProcyFlg +
                        " dicPlayerLeaveFlg.count:" + dicPlayerLeaveFlg.Count);

                    Room room = PhotonNetwork.room;
                    if (room != null)
                    {
                        string debugStr = string.Empty;
                        // Each room property shows "none" when it is not set, or else its value
                        // with a short prefix.
                        debugStr += (!PhotonGameManager.CheckSetTargetPropertie(room, Constants.CustomPropertyKey.USER_ID) ? "UI:none" : "UI:" + PhotonGameManager.GetUserIdPropertie(room));
                        debugStr += (!PhotonGameManager.CheckSetTargetPropertie(room, Constants.CustomPropertyKey.USER_NAME) ? " UN:none" : " UN:" + PhotonGameManager.GetUserNamePropertie(room));
                        debugStr += (!PhotonGameManager.CheckSetTargetPropertie(room, Constants.CustomPropertyKey.PASSWORD) ? " PW:none" : " PW:" + PhotonGameManager.GetPasswordPropertie(room));

                        if (PhotonGameManager.CheckSetTargetPropertie(room, Constants.CustomPropertyKey.PERMISSION_USER_ID))
                        {
                            debugStr += "UP:";
                            string buf = PhotonGameManager.GetPermissonUserId(room);
                            if (!string.IsNullOrEmpty(buf))
                            {
                                // The permission list is stored as an Int32 count followed by that
                                // many strings. They are joined with a comma after each one.
                                Util.Desirialize(buf, reader =>
                                {
                                    int num = reader.ReadInt32();

                                    for (int i = 0; i < num; ++i)
                                    {
                                        debugStr += reader.ReadString() + ",";
                                    }
                                });
                            }
                            else
                            {
                                debugStr += "none";
                            }
                        }
                        else
                        {
                            debugStr += "UP:none";
                        }

                        this.debugCPLabel.SetParam(DebugLabel.ParamType.TEXT, debugStr);

                        debugStr = 
                            "gameMode:" + gameMode +
                            " master:" + PhotonNetwork.isMasterClient +
                            " photonId:" + PhotonNetwork.player.ID +
                            " offlinemode:" + PhotonNetwork.offlineMode +
                            " dealFlg:" + this.dealFlg +
                            " playerEntoryFlg:" + this.playerEntoryFlg +
                            " playerSelectFlg:" + this.playerSelectFlg + "\n";

						foreach (var debugPlayerData in pgm.GetGamePlayerDataList())
						{
							debugStr += " ID:" + debugPlayerData.photonPlayerId + " state:" + debugPlayerData.state;
						}

						debugStr += "\nmyPlayerData:" + (gamePlayerData == null ? "null" : gamePlayerData.state.ToString()) + "\n";

                        // GAME_STATE and OPEN_HAND_FLG are read from player 1's Photon custom
                        // properties. The defaults INIT and false are printed when nothing
                        // overwrites them.
                        if (gamePlayerData1 != null)
                        {
                            GameController.State gameState = GameController.State.INIT;
                            bool leaveFlg = gamePlayerData1.leaveFlg;
                            bool suspendFlg = false;
                            bool openFlg = false;

                            GamePlayerData.GetCustomProperties(gamePlayerData1.GetPlayerCustomProperties(),
                                Constants.PlayerCustomPropertyKey.GAME_STATE, ref gameState);

                            GamePlayerData.GetCustomProperties(gamePlayerData1.GetPlayerCustomProperties(),
                                Constants.PlayerCustomPropertyKey.OPEN_HAND_FLG, ref openFlg);

                            debugStr += " playerData1:" + gamePlayerData1.state.ToString() +
                                        " gameState:" + gameState +
                                        " leaveFlg:" + leaveFlg +
                                        " suspendFlg:" + suspendFlg +
                                        " openFlg:" + openFlg + "\n";
                        }
                        else
                        {
                            debugStr += " playerData1:null\n";
                        }

                        if (gamePlayerData2 != null)
                        {
                            GameController.State gameState = GameController.State.INIT;
                            bool leaveFlg = gamePlayerData2.leaveFlg;
                            bool suspendFlg = false;
                            bool openFlg = false;

                            GamePlayerData.GetCustomProperties(gamePlayerData2.GetPlayerCustomProperties(),
                                Constants.PlayerCustomPropertyKey.GAME_STATE, ref gameState);

                            GamePlayerData.GetCustomProperties(gamePlayerData2.GetPlayerCustomProperties(),
                                Constants.PlayerCustomPropertyKey.OPEN_HAND_FLG, ref openFlg);

                            debugStr += " playerData2:" + gamePlayerData2.state.ToString() +
                                        " gameState:" + gameState +
                                        " leaveFlg:" + leaveFlg +
                                        " suspendFlg:" + suspendFlg +
                                        " openFlg:" + openFlg  + "\n";
                        }
                        else
                        {
                            debugStr += " playerData2:null\n";
                        }

                        // Shows the Photon room count and maximum beside the game's own player
                        // count, so a mismatch between the two can be seen.
                        debugStr += " room num:" + PhotonNetwork.room.playerCount + "/" + room.maxPlayers +
                                    " roomOpen:" + room.open +
                                    " playerNum:" + pgm.GetGamePlayerNum(false);

                        this.debugPhotonInfoLabel.SetParam(DebugLabel.ParamType.TEXT, debugStr);
                    }
                    // あまり無いとは思うが
                    else
                    {
                        // Reached only while the debug view is on but this client is not in a
                        // room.
                        this.debugCPLabel.SetParam(DebugLabel.ParamType.TEXT, "none cp");

                        string buf = string.Empty;
                        buf += "gameMode:" + gameMode +
                            " offlinemode:" + PhotonNetwork.offlineMode +
                            " dealFlg:" + this.dealFlg.ToString() +
                            " room:" + (PhotonNetwork.room != null).ToString();
                        buf += "\nmyPlayerData:" + (gamePlayerData == null ? "null" : gamePlayerData.state.ToString());

                        this.debugPhotonInfoLabel.SetParam(DebugLabel.ParamType.TEXT, buf);
                    }
                }
                else
                {
                    this.debugStateLabel.SetParam(DebugLabel.ParamType.TEXT, string.Empty);
                    this.debugCPLabel.SetParam(DebugLabel.ParamType.TEXT, string.Empty);
                    this.debugPhotonInfoLabel.SetParam(DebugLabel.ParamType.TEXT, string.Empty);
                }
            }
        }
    }

    /// <summary>
    /// チェックステート更新処理
    /// </summary>
    private void UpdateCheckState()
    {
        // Moves to READY once this client is a player or a spectator. With no player data, or any
        // other role, the state stays as it is and is checked again next frame.
        GamePlayerData myPlayerData = RPCManager.instance.pgm.myPlayerData;

        // プレイヤー
        if (myPlayerData != null && myPlayerData.isPlayer())
        {
            ChangeState(State.READY);
        }
        // 観戦者
        else if (myPlayerData != null && myPlayerData.isSpectator())
        {
            ChangeState(State.READY);
        }
    }


    /// <summary>
    /// 準備ステート更新処理
    /// </summary>
    private void UpdateReady()
    {
        // 情報取得
        GamePlayerData myPlayerData = RPCManager.instance.pgm.myPlayerData;
        // myPlayerData is used without a null check below, so this state relies on it being
        // non-null.
        GamePlayerData playerData1 = RPCManager.instance.pgm.playerData1;
        GamePlayerData playerData2 = RPCManager.instance.pgm.playerData2;

        // 対戦プレイヤーの場合のみ行う
        if (myPlayerData.isPlayer())
        {
            // 対戦プレイヤーかどうかの情報を設定
            bool flg = this.readyConfirmManager.isPlayer != myPlayerData.isPlayer() ||
                       this.readyConfirmManager.targetCpuFlg != this.playerSelectFlg;
            if (flg)
            {
                this.readyConfirmManager.SetIsPlayer(myPlayerData.isPlayer());
                this.readyConfirmManager.SetTargetCpuFlg(this.playerSelectFlg);

                // 準備完了前扱いにしたので制限時間を非表示にする
                this.readyConfirmManager.HideTimeLimit();

                // 準備完了済みならステートを戻す
                if (this.state == State.READY_OK)
                {
                    // A change after this client confirmed ready cancels that confirmation, and
                    // the player has to confirm again.
                    ChangeState(State.READY);
                }
            }
            // 変化が無い場合は準備完了状態の相手を見て制限時間を設定できるかどうかチェックする
            else if (playerData1 != null && playerData2 != null)
            {
                // 制限時間が設定されていない & 既に READY_OK 状態じゃない
                if (!this.readyConfirmManager.timeLimitFlg &&
                    this.state != State.READY_OK)
                {
                    // Starts at READY, so the time limit appears only if the opponent's GAME_STATE
                    // property reads READY_OK.
                    GameController.State playerState = GameController.State.READY;

                    // The opponent is whichever of player 1 and player 2 this client is not. The
                    // comparison is by userId.
                    if (myPlayerData.userId == playerData1.userId)
                    {
                        GamePlayerData.GetCustomProperties(GamePlayerData.GetPhotonPlayerFromPlayerId(playerData2.photonPlayerId),
                                                                Constants.PlayerCustomPropertyKey.GAME_STATE,
                                                                ref playerState);
                    }
                    else
                    {
                        GamePlayerData.GetCustomProperties(GamePlayerData.GetPhotonPlayerFromPlayerId(playerData1.photonPlayerId),
                                                                Constants.PlayerCustomPropertyKey.GAME_STATE,
                                                                ref playerState);
                    }

                    // 相手が READY_OK なら制限時間を表示する
                    if (playerState == GameController.State.READY_OK)
                    {
                        this.readyConfirmManager.ShowTimeLimit();
                    }
                }
            }
        }

        // マスターが SET_DATA となったのでゲーム開始
        GameController.State masterState = GameController.State.INIT;
        // The game starts once the master's GAME_STATE property reads SET_DATA. Until then
        // masterState stays INIT.
        GamePlayerData.GetCustomProperties(PhotonNetwork.masterClient,
                                                Constants.PlayerCustomPropertyKey.GAME_STATE,
                                                ref masterState);
        if (masterState == GameController.State.SET_DATA)
        {
            ChangeState(State.SET_DATA);
        }

        // On timeout, an open leave dialog is closed with its fades, and the ready button is
        // pressed automatically so the match can go on.
        if (this.readyConfirmManager.timeLimitFlg && this.readyConfirmManager.isTimeOver())
        {
			if (this.leaveConfirmDialog.gameObject.activeSelf)
            {
				this.nguiFade.Fade(0.0f, 0.3f);
				this.fadeObj.Fade(0.0f, 0.3f);
				StartCoroutine(this.leaveConfirmDialog.Hide());
			}
            this.readyConfirmManager.ForceReadButtonAction();
        }
    }

    /// <summary>
    /// データ設定ステート更新処理
    /// </summary>
    private void UpdateSetData(List<PhotonGameManager.ReceiveData> receiveDataList, List<PhotonGameManager.ReceiveData> removeReceiveDataList)
    {
        // The early return below does not stop this call, so it runs every frame in this state.
        CanCounterEvent(CHECK_GAME_END_EVENT_LIST);

        // 配布前なら何もしない
        if (!this.dealFlg)
        {
            // Nothing happens until dealing is allowed. The master clears the flag right after
            // starting, so the start runs once per deal.
            return;
        }

        PhotonGameManager pgm = RPCManager.instance.pgm;
        GamePlayerData myPlayerData = pgm.myPlayerData;

        if (PhotonNetwork.isMasterClient)
        {
            if (this.dealFlg)
            {
                this.dealFlg = false;
                this.SetStartGame();

                //初回START時にBGM殺す
                if(this.roundDataManager.round == 1)
                    SoundManager.instance.StopBgm(0.3f);
            }
        }
        // プレイヤーの場合は受け取ったゲームデータを検索し、存在しているなら内容を反映させる
        else if (myPlayerData.isPlayer())
        {
            // Only the first SEND_GAME_DATA in the list is applied. Every SEND_GAME_DATA entry is
            // queued for removal, so extra copies are dropped.
            bool hitFlg = false;
            string gameData = string.Empty;
            foreach (var receivData in receiveDataList)
            {
                // ゲームデータ
                if (receivData.key == PhotonGameManager.ReceiveDataKey.SEND_GAME_DATA)
                {
                    if (!hitFlg)
                    {
                        gameData = (string)receivData.data;
                        hitFlg = true;
                    }

                    // 内容反映に成功したなら消しておく
                    removeReceiveDataList.Add(receivData);
                }
                // ゲーム開始データ
                if (receivData.key == PhotonGameManager.ReceiveDataKey.SEND_GAME_START_DATA)
                {
                    // ゲームデータが来てたらここでは受け取らない
                    if (!hitFlg)
                    {
                        GameProgressDataManager.instance.ReadReceiveStartGameData((string)receivData.data);
                    }

                    // 内容反映に成功したなら消しておく
                    removeReceiveDataList.Add(receivData);
                }
            }

            // 受け取ったゲームデータの反映 & 内容送信
            if (hitFlg)
            {
                // NGUI ダイヤログが表示中であるならば閉じる
                if (this.commonDialog.showFlg)
                {
                    this.fadeObj.Fade(0.0f, 0.3f);
                    this.commonDialog.Hide(0.3f);
                }

                // ゲームデータ反映
                this.SetSendGameData(gameData);

                // タイムチェックをここで設定する
                this.updateTimeChecker.Set(0.0f);

                // BGM再生
                SoundManager.instance.PlayBgm(SoundManager.BgmType.GAME_01, 0.75f);

                // Rank向け情報セット
                GameBattleSaveData.instance.AddBattleUserId(pgm.player1UserId);
                GameBattleSaveData.instance.AddResultViewUserId(pgm.player1UserId);

                GameBattleSaveData.instance.AddBattleUserId(pgm.player2UserId);
                GameBattleSaveData.instance.AddResultViewUserId(pgm.player2UserId);

                // 対戦したことを記録
                GameBattleSaveData.instance.Save();
            }
            else
            {
                GameProgressRoundData progressRoundData = GameProgressDataManager.instance.GetData(this.roundDataManager.round);
                // Without full game data, the client waits until the round progress data has a
                // start user other than "-1" and a deck. Until then it keeps coming back to this
                // state.
                if (progressRoundData != null && progressRoundData.startUserId != "-1" && !string.IsNullOrEmpty(progressRoundData.startDeckCardData))
                {
                    // 山札データ共有
                    this.deckCardViewer.SetDeckCardData(progressRoundData.startDeckCardData);

                    // 初回ラウンドの対戦プレイヤーならば対戦を記録して開始する
                    if (myPlayerData.isPlayer() && this.roundDataManager.round == 1)
                    {
                        // Rank向け情報セット
                        GameBattleSaveData.instance.AddBattleUserId(pgm.player1UserId);
                        GameBattleSaveData.instance.AddResultViewUserId(pgm.player1UserId);

                        GameBattleSaveData.instance.AddBattleUserId(pgm.player2UserId);
                        GameBattleSaveData.instance.AddResultViewUserId(pgm.player2UserId);

                        // 対戦したことを記録
                        GameBattleSaveData.instance.Save();

                        // Updates are paused before the coroutine that hides the dialog and then
                        // switches state. The first round goes to CONNECT_GAME_START and later
                        // rounds go to VIEW_PARENT.
                        canUpdateFlg = false;
                        StartCoroutine(StartHideCommonDialog(GameController.State.CONNECT_GAME_START));

                        //初回START時にBGM殺す
                        if(this.roundDataManager.round == 1)
                            SoundManager.instance.StopBgm(0.3f);
                    }
                    else
                    {
                        canUpdateFlg = false;
                        StartCoroutine(StartHideCommonDialog(GameController.State.VIEW_PARENT));
                    }
                }
            }
        }
        // 観戦者の場合は受け取ったゲームデータを検索し、存在しているなら内容を反映させる
        else if (myPlayerData.isSpectator())
        {
            // Spectators handle full game data the same way as players, without recording the
            // battle or restarting the timer.
            bool hitFlg = false;
            string gameData = string.Empty;
            foreach (var receivData in receiveDataList)
            {
                // ゲームデータ
                if (receivData.key == PhotonGameManager.ReceiveDataKey.SEND_GAME_DATA)
                {
                    if (!hitFlg)
                    {
                        gameData = (string)receivData.data;
                        hitFlg = true;
                    }

                    // 内容反映に成功したなら消しておく
                    removeReceiveDataList.Add(receivData);
                }
                // ラウンド終了なら現在のターンを即終了に上塗りする
                else if (receivData.key == PhotonGameManager.ReceiveDataKey.SEND_FORCE_END_ROUND_STATE)
                {
                    // A forced round end is applied right away as it arrives, separately from any
                    // game data in the same frame.
                    string forceState = (string)receivData.data;
                    this.ForceEndRound(forceState);

                    // 内容反映に成功したなら消しておく
                    removeReceiveDataList.Add(receivData);
                }
            }

            // 受け取ったゲームデータの反映 & 内容送信
            if (hitFlg)
            {
                // NGUI ダイヤログが表示中であるならば閉じる
                if (this.commonDialog.showFlg)
                {
                    this.fadeObj.Fade(0.0f, 0.3f);
                    this.commonDialog.Hide(0.3f);
                }

                // ゲームデータ反映
                this.SetSendGameData(gameData);

				// BGM再生
				SoundManager.instance.PlayBgm(SoundManager.BgmType.GAME_01, 0.75f);
            }
        }
    }

    #endregion
}
