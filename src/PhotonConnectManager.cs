/*
 * Runs the Photon connection steps as coroutines that share one state field. Each request method
 * checks the current State, stores the caller's callback in onFinish and moves to a REQUEST_*
 * state. It then makes the Photon call and yields each frame until a Photon callback below moves
 * the state on. Those callbacks set the resulting state and pass a ConnectResultType to Finish,
 * which fires the stored callback once. Calls go in order: ConnectLobby, then a room create or
 * join, then LeaveRoom or a disconnect; a request made in the wrong state throws.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;

public class PhotonConnectManager : Photon.MonoBehaviour {

    /// <summary>
    /// Callback for the request in flight. Finish clears it before invoking it, so each request
    /// gets at most one result.
    /// </summary>
    private Action<ConnectResultType> onFinish;
    /// <summary>
    /// Set only by DisconnectCoroutine; OnDisconnectedFromPhoton invokes it and then clears it.
    /// </summary>
    private Action<ConnectResultType> onDisconnect;
    /// <summary>
    /// Kept because the lobby is joined later, in OnConnectedToMaster, not in ConnectLobby itself.
    /// </summary>
    private string lobbyName = string.Empty;

    public enum ConnectResultType {
        SUCCESS = 0,
        ERROR_COMMON = 1,
        ERROR_MAX_CCU_REACHED = 2,
        RANDOM_JOIN_FAILED = 3,
    }

    public enum State {
        DISCONNECT = 0,
        REQUEST_CONNECT_LOBBY = 1,
        IN_LOBBY = 2,
        REQUEST_CONNECT_ROOM = 3,
        IN_ROOM = 4,
        REQUEST_LEAVE_ROOM = 5,
        REQUEST_DISCONNECT = 6,
    }

    /// <summary>
    /// Set when a disconnect arrives while state is not REQUEST_DISCONNECT; cleared on the next
    /// OnConnectedToPhoton.
    /// </summary>
    public bool errorDisconnectFlg { get; private set; }
    public State state { get; private set; }
    
    void Awake () {
        this.state = State.DISCONNECT;
        // Auto-join is off so that OnConnectedToMaster can join the lobby named in ConnectLobby
        // instead.
        PhotonNetwork.autoJoinLobby = false;

        PhotonNetwork.sendRate = 20;
    }

    /// <summary>
    /// With no network reachability it ends at once without calling onFinish, leaving state at
    /// DISCONNECT. In offline mode OnJoinedLobby is called directly, so state is IN_LOBBY and
    /// SUCCESS has been reported before the wait loop, which then exits on its first check.
    /// </summary>
    public IEnumerator ConnectLobby( string lobbyName, Action<ConnectResultType> onFinish ) {

        if ( Application.internetReachability == NetworkReachability.NotReachable )
            yield break;

        if ( this.state != State.DISCONNECT )
            throw new Exception( "state=" + this.state.ToString() );

        this.lobbyName = lobbyName;
        this.onFinish = onFinish;

        this.state = State.REQUEST_CONNECT_LOBBY;

        if(PhotonNetwork.offlineMode){
            OnJoinedLobby();
        }else{
            PhotonNetwork.ConnectUsingSettings( "v_0.1" );
        }
        
        // Ends on IN_LOBBY from OnJoinedLobby, or on DISCONNECT from a failed connection or the
        // CCU limit callback.
        while ( this.state == State.REQUEST_CONNECT_LOBBY ) {
            yield return null;
        }
        yield break;
    }

    /// <summary>
    /// Valid only in IN_LOBBY. The wait ends when OnCreatedRoom or OnJoinedRoom sets IN_ROOM, or a
    /// create-failed callback puts state back to IN_LOBBY.
    /// </summary>
    public IEnumerator CreateRoom ( string roomName, RoomOptions options, Action<ConnectResultType> onFinish ) {

        if (Application.internetReachability == NetworkReachability.NotReachable)
            yield break;

        if ( this.state != State.IN_LOBBY )
            throw new Exception( "state=" + this.state.ToString() );

        this.onFinish = onFinish;

        this.state = State.REQUEST_CONNECT_ROOM;

        // The room is created in the typed lobby from PhotonGameManager, not the one joined by
        // name in OnConnectedToMaster.
        TypedLobby lobby = PhotonGameManager.GetTypedLobby();

        PhotonNetwork.CreateRoom( roomName, options, lobby );

        while ( this.state == State.REQUEST_CONNECT_ROOM ) {
            yield return null;
        }
        if ( UnityEngine.Debug.isDebugBuild ) {
            UnityEngine.Debug.Log( "CreateRoom end state:" + this.state );
        }
        yield break;
    }

    /// <summary>
    /// Same pattern as CreateRoom. A failed join puts state back to IN_LOBBY and reports
    /// ERROR_COMMON, so the caller can retry without reconnecting.
    /// </summary>
    public IEnumerator JoinRoom ( string roomName, Action<ConnectResultType> onFinish ) {

        if (Application.internetReachability == NetworkReachability.NotReachable)
            yield break;

        if ( this.state != State.IN_LOBBY )
            throw new Exception( "state=" + this.state.ToString() );

        this.onFinish = onFinish;

        this.state = State.REQUEST_CONNECT_ROOM;

        PhotonNetwork.JoinRoom( roomName );

        while ( this.state == State.REQUEST_CONNECT_ROOM ) {
            yield return null;
        }
        if ( UnityEngine.Debug.isDebugBuild ) {
            UnityEngine.Debug.Log( "JoinRoom end state:" + this.state );
        }
        yield break;
    }

    /// <summary>
    /// An unreachable network throws here, where the methods above end quietly. The filter and
    /// player count come from options, which must not be null. FillRoom picks the fullest matching
    /// room. When no room is found, state goes back to IN_LOBBY and the result is
    /// RANDOM_JOIN_FAILED.
    /// </summary>
    public IEnumerator JoinRandomRoom ( RoomOptions options, Action<ConnectResultType> onFinish ) {

        if (Application.internetReachability == NetworkReachability.NotReachable)
            throw new Exception( "state=" + this.state.ToString() );

        if ( this.state != State.IN_LOBBY )
            throw new Exception( "state=" + this.state.ToString() );

        this.onFinish = onFinish;
        
        this.state = State.REQUEST_CONNECT_ROOM;

        TypedLobby lobby = PhotonGameManager.GetTypedLobby();

        PhotonNetwork.JoinRandomRoom( options.customRoomProperties, options.maxPlayers, MatchmakingMode.FillRoom, lobby, null );
        while ( this.state == State.REQUEST_CONNECT_ROOM ) {
            yield return null;
        }
        if ( UnityEngine.Debug.isDebugBuild ) {
            UnityEngine.Debug.Log( "JoinRandomRoom end state:" + this.state );
        }
        yield break;
    }

    /// <summary>
    /// The wait ends when a callback moves state off REQUEST_LEAVE_ROOM. OnLeftRoom below does that
    /// only in offline mode.
    /// </summary>
    public IEnumerator LeaveRoom ( Action<ConnectResultType> onFinish ) {

        if (Application.internetReachability == NetworkReachability.NotReachable)
            throw new Exception( "state=" + this.state.ToString() );

        if (this.state != State.IN_ROOM)
            throw new Exception( "state=" + this.state.ToString() );

        this.onFinish = onFinish;

        this.state = State.REQUEST_LEAVE_ROOM;

        PhotonNetwork.LeaveRoom();

        while ( this.state == State.REQUEST_LEAVE_ROOM ) {
            yield return null;
        }
        yield break;
    }

    /// <summary>
    /// Doesn't wait for the result. If Photon is already disconnected, only the state is synced. If
    /// it is disconnecting, REQUEST_DISCONNECT is set so the coming OnDisconnectedFromPhoton does
    /// not set the error flag.
    /// </summary>
    public void Disconnect() {

        if ( PhotonNetwork.connectionState == ConnectionState.Disconnected ) {
            this.state = State.DISCONNECT;
            return;
        } else if ( PhotonNetwork.connectionState == ConnectionState.Disconnecting ) {
            this.state = State.REQUEST_DISCONNECT;
            return;
        }

        // In offline mode the room is left before disconnecting.
        if ( this.state == State.IN_ROOM && PhotonNetwork.offlineMode ) {
            PhotonNetwork.LeaveRoom();
        }

        // Set before Disconnect so that the disconnect callback counts this as requested.
        this.state = State.REQUEST_DISCONNECT;
        PhotonNetwork.Disconnect();
    }

    /// <summary>
    /// Reports through onDisconnect rather than onFinish. If Photon is already disconnected, it
    /// reports SUCCESS at once. Online and in a room, it leaves the room and waits first. The final
    /// loop ends when OnDisconnectedFromPhoton sets DISCONNECT.
    /// </summary>
    public IEnumerator DisconnectCoroutine( Action<ConnectResultType> onDisconnect ) {

        if (PhotonNetwork.connectionState == ConnectionState.Disconnected) {
            this.state = State.DISCONNECT;
            onDisconnect( ConnectResultType.SUCCESS );
            yield break;
        } else if ( PhotonNetwork.connectionState == ConnectionState.Disconnecting ) {
            this.onDisconnect = onDisconnect;
            this.state = State.REQUEST_DISCONNECT;
        } else {
            if ( this.state == State.IN_ROOM && !PhotonNetwork.offlineMode ) {
                this.state = State.REQUEST_LEAVE_ROOM;
                PhotonNetwork.LeaveRoom();
                // Left room 待ち
                while ( this.state == State.REQUEST_LEAVE_ROOM ) {
                    yield return null;
                }
            }

            // The callback and REQUEST_DISCONNECT are set before Disconnect, so the callback
            // reports SUCCESS rather than raising errorDisconnectFlg.
            this.onDisconnect = onDisconnect;
            this.state = State.REQUEST_DISCONNECT;
            PhotonNetwork.Disconnect();
        }

        // Disconnected 待ち
        while ( this.state == State.REQUEST_DISCONNECT ) {
            yield return null;
        }
        yield break;
    }

    // ルーム自作
    public static RoomOptions CreateRoomOption(ExitGames.Client.Photon.Hashtable properties, byte maxPlayers){
        // Every key of properties is listed for the lobby, so each custom property shows in the
        // lobby room list.
        RoomOptions roomOptions = new RoomOptions();
        roomOptions.maxPlayers = maxPlayers;
        roomOptions.customRoomProperties = properties;

        // プロパティ一覧作成
        roomOptions.customRoomPropertiesForLobby = CreatePropertiesForLobby(properties).ToArray();

        return roomOptions;
    }

    /// <summary>
    /// Keys are turned to strings in Hashtable order. An empty table gives an empty list, and a
    /// null table throws. For example, keys "map" and "mode" give ["map", "mode"].
    /// </summary>
    public static List<string> CreatePropertiesForLobby(ExitGames.Client.Photon.Hashtable properties){
        List<string> lobbyProperties = new List<string>(properties.Count);
        
        foreach(object key in properties.Keys){
            lobbyProperties.Add(key.ToString());
        }

        return lobbyProperties;
    }

    /// <summary>
    /// The callback is copied and cleared before it runs. A new request started from inside the
    /// callback can then store its own onFinish without it being wiped.
    /// </summary>
    private void Finish ( ConnectResultType result ) {
        if ( this.onFinish != null ) {
            Action<ConnectResultType> action = this.onFinish;
            this.onFinish = null;
            action( result );
        }
    }

    private void SetScreenSleep(bool enabled){
        
        // true restores the system sleep setting and false keeps the screen awake. It is turned
        // off on connect and restored on disconnect.
        UnityEngine.Screen.sleepTimeout = enabled ? UnityEngine.SleepTimeout.SystemSetting : UnityEngine.SleepTimeout.NeverSleep;
    }

    #region --------- Callback

    void OnConnectedToPhoton () {
        if ( UnityEngine.Debug.isDebugBuild ) {
            UnityEngine.Debug.Log( "OnConnectedToPhoton" );
        }

        this.errorDisconnectFlg = false;

        SetScreenSleep(false);
    }

    void OnFailedToConnectToPhoton ( DisconnectCause cause ) {
        if ( UnityEngine.Debug.isDebugBuild ) {
            UnityEngine.Debug.Log( "OnFailedToConnectToPhoton" );
        }

        // State goes back to DISCONNECT so that a waiting ConnectLobby loop ends and a new
        // ConnectLobby passes its state check.
        this.state = State.DISCONNECT;

        Finish( ConnectResultType.ERROR_COMMON );
    }

    void OnDisconnectedFromPhoton () {
        if ( UnityEngine.Debug.isDebugBuild ) {
            UnityEngine.Debug.Log( "OnDisconnectedFromPhoton" );
        }
        // If state is REQUEST_DISCONNECT, the result is SUCCESS; from any other state, such as
        // IN_ROOM, the result is ERROR_COMMON and errorDisconnectFlg is set. With no onDisconnect
        // stored, only the flag is updated.
        if ( this.onDisconnect != null ) {
            ConnectResultType conectResultType = ConnectResultType.ERROR_COMMON;
            if ( this.state == State.REQUEST_DISCONNECT ) {
                conectResultType = ConnectResultType.SUCCESS;
            } else {
                this.errorDisconnectFlg = true;
            }

            this.onDisconnect( conectResultType );
            this.onDisconnect = null;
        } else {
            if ( this.state != State.REQUEST_DISCONNECT )
                this.errorDisconnectFlg = true;
        }

        SetScreenSleep(true);

        // Set last, so the checks above still see the state from before the disconnect. It also
        // ends any disconnect wait loop.
        this.state = State.DISCONNECT;
    }

    void OnConnectedToMaster () {
        if ( UnityEngine.Debug.isDebugBuild ) {
            UnityEngine.Debug.Log( "OnConnectedToMaster" );
        }

        // In offline mode ConnectLobby has already called OnJoinedLobby itself.
        if( !PhotonNetwork.offlineMode )
            PhotonNetwork.JoinLobby( new TypedLobby( this.lobbyName, LobbyType.Default ) );
    }

    void OnConnectionFail ( DisconnectCause cause ) {
        if ( UnityEngine.Debug.isDebugBuild ) {
            UnityEngine.Debug.Log( "OnConnectionFail" );
        }

        // A connection lost at any stage ends the pending request with ERROR_COMMON.
        this.state = State.DISCONNECT;
        Finish( ConnectResultType.ERROR_COMMON );
    }

    void OnPhotonMaxCccuReached () {
        if ( UnityEngine.Debug.isDebugBuild ) {
            UnityEngine.Debug.Log( "OnPhotonMaxCccuReached" );
        }

        // The CCU limit gets its own result so callers can tell it from other failures.
        this.state = State.DISCONNECT;
        Finish( ConnectResultType.ERROR_MAX_CCU_REACHED );
    }

    void OnJoinedLobby () {
        if ( UnityEngine.Debug.isDebugBuild ) {
            UnityEngine.Debug.Log( "OnJoinedLobby" );
        }
        this.state = State.IN_LOBBY;

        // Ends the ConnectLobby wait and reports SUCCESS.
        Finish( ConnectResultType.SUCCESS ); 
    }

    /// <summary>
    /// Only logs; state is left unchanged.
    /// </summary>
    void OnLeftLobby () {
        if ( UnityEngine.Debug.isDebugBuild ) {
            UnityEngine.Debug.Log( "OnLeftLobby state:" + this.state );
        }

    }

    void OnCreatedRoom () {
        if ( UnityEngine.Debug.isDebugBuild ) {
            UnityEngine.Debug.Log( "OnCreatedRoom" );
        }

        // If OnJoinedRoom also fires, its Finish call finds onFinish already cleared and does
        // nothing.
        this.state = State.IN_ROOM;
        Finish( ConnectResultType.SUCCESS );
    }

    /// <summary>
    /// Both overloads act the same, so a call with either signature ends the request.
    /// </summary>
    void OnPhotonCreateRoomFailed() {
        if ( UnityEngine.Debug.isDebugBuild ) {
            UnityEngine.Debug.Log( "OnPhotonCreateRoomFailed" );
        }

        // エラー通知用のコードは使わず普通のコード通知
        this.state = State.IN_LOBBY;
        Finish( ConnectResultType.ERROR_COMMON );
    }

    void OnPhotonCreateRoomFailed(object[] codeAndMsg) {
        if ( UnityEngine.Debug.isDebugBuild ) {
            UnityEngine.Debug.Log( "OnPhotonCreateRoomFailed" );
        }

        this.state = State.IN_LOBBY;
        Finish( ConnectResultType.ERROR_COMMON );
    }

    void OnJoinedRoom () {
        if ( UnityEngine.Debug.isDebugBuild ) {
            UnityEngine.Debug.Log( "OnJoinedRoom player.ID:" + PhotonNetwork.player.ID );
        }

        this.state = State.IN_ROOM;
        Finish( ConnectResultType.SUCCESS );
    }

    void OnPhotonJoinRoomFailed() {
        if ( UnityEngine.Debug.isDebugBuild ) {
            UnityEngine.Debug.Log( "OnPhotonJoinRoomFailed" );
        }

        // エラー通知用のコードは使わず普通のコード通知
        this.state = State.IN_LOBBY;
        Finish( ConnectResultType.ERROR_COMMON );
    }

    /// <summary>
    /// Same as the overload with no arguments.
    /// </summary>
    void OnPhotonJoinRoomFailed(object[] codeAndMsg) {
        if ( UnityEngine.Debug.isDebugBuild ) {
            UnityEngine.Debug.Log( "OnPhotonJoinRoomFailed" );
        }

        this.state = State.IN_LOBBY;
        Finish( ConnectResultType.ERROR_COMMON );
    }
    
    void OnPhotonRandomJoinFailed() {
        if ( UnityEngine.Debug.isDebugBuild ) {
            UnityEngine.Debug.Log( "OnPhotonRandomJoinFailed" );
        }

        _OnPhotonRandomJoinFailed();
    }

    void OnPhotonRandomJoinFailed(object[] codeAndMsg) {
        if ( UnityEngine.Debug.isDebugBuild ) {
            // In debug builds this reads codeAndMsg[0] and [1], so it expects at least two
            // elements.
            UnityEngine.Debug.Log( "OnPhotonRandomJoinFailed error_code:" + codeAndMsg[0] + " debug_msg" + codeAndMsg[1] );
        }

        // エラー通知用のコードは使わず普通のコード通知
        _OnPhotonRandomJoinFailed();
    }

    // ルームが見つからなかった
    private void _OnPhotonRandomJoinFailed() {
        // Back in the lobby, so the caller can try again or create a room.
        this.state = State.IN_LOBBY;
        Finish( ConnectResultType.RANDOM_JOIN_FAILED );
    }

    void OnLeftRoom () {
        if ( UnityEngine.Debug.isDebugBuild ) {
            UnityEngine.Debug.Log( "OnLeftRoom" );
        }

        // OfflineMode の場合、明示的に LeaveRoom したときだけコールバックされる
        if ( PhotonNetwork.offlineMode ) {
            // Online, OnLeftRoom leaves state unchanged.
            this.state = State.IN_LOBBY;
            Finish( ConnectResultType.SUCCESS );
        }
    }

    #endregion
}
