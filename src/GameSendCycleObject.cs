/*
 * Sends a periodic in-room time-check request while the "Game" scene is loaded and sending is
 * enabled. The single instance is created on first access and survives scene loads. Leaving the
 * scene turns sending off and deactivates the object; SetSendEnable reactivates it.
 */
using UnityEngine;

/// <summary>
/// ゲーム中 通信周期を管理する
/// </summary>
public class GameSendCycleObject : MonoBehaviour {

	private const float SEND_TIME_RATE = 60; // 60秒周期で送信

	private static GameSendCycleObject _instance;

	private bool sendFlg;

	private ConnectObject connector;
	private TimeChecker timeChecker;


	private void Awake() {
		timeChecker = TimeChecker.CreateChecker(0f);
		connector = ConnectObject.CreateObject();
		// As a child of this DontDestroyOnLoad object, the connector also survives scene loads.
		connector.transform.parent = transform;
	}

	private void OnApplicationQuit() {
		_instance = null;
	}

	private void Update() {
		// ゲーム中時以外の場合は、終了処理を行う
		string levelName = Application.loadedLevelName;
		if (!levelName.Equals("Game")) {
			sendFlg = false;
			timeChecker.Set(0f);
			gameObject.SetActive(false);
			return;
		}

		// 送信
		if (sendFlg && connector.isDone && timeChecker.isTimeOver(true)) {
			Connect();
			timeChecker.Set(SEND_TIME_RATE);
		}
	}

	private void Connect() {
		connector.Init(ConnectObject.ConnectType.IN_ROOM_TIME_CHECK);
		connector.Connect(3);
	}


	public void SetSendEnable(bool enabled) {
		if (enabled && !gameObject.activeSelf) {
			gameObject.SetActive(true);
		}
		sendFlg = enabled;
		timeChecker.SetZero();
	}
	

	#region 静的メソッド

	// Instance
	public static GameSendCycleObject instance {
		get {
			if (_instance == null) {
				var obj = new GameObject();
				DontDestroyOnLoad(obj);
				obj.name = "GameSendCycleObject";
				_instance = obj.AddComponent<GameSendCycleObject>();
			}
			return _instance;
		}
	}
	#endregion 静的メソッド
}
