using UnityEngine;

/// <summary>
/// PhotonView is required because Start assigns a fixed view ID to this component's view.
/// </summary>
[RequireComponent(typeof(PhotonView))]
public class RPCManager : Photon.MonoBehaviour
{	
	private static RPCManager _instance;
	public static RPCManager instance
	{
		get
		{
			// Created lazily on first access and kept across scene loads; DestroyInstance clears
			// the reference so the next access builds a new one.
			if(_instance == null)
			{
				GameObject o = new GameObject("RPCManager");
				_instance = o.AddComponent<RPCManager>();
				DontDestroyOnLoad(o);
			}
			return _instance;
		}
	}
	public static void DestroyInstance()
	{
		if(_instance != null)
		{
			// Disconnect runs before the object is destroyed, while pcm is still reachable through
			// the instance.
			_instance.pcm.Disconnect();
			Destroy(_instance.gameObject);
			_instance = null;
		}
	}
	/// <summary>
	/// PhotonConnectManagerスクリプト
	/// </summary>
	/// <value>The pcm.</value>
	public PhotonConnectManager pcm
	{
		get; private set;
	}
	/// <summary>
	/// PhotonGameManagerスクリプト
	/// </summary>
	/// <value>The pgm.</value>
	public PhotonGameManager pgm
	{
		get; private set;
	}

	void Awake()
	{
		pcm = this.gameObject.AddComponent<PhotonConnectManager>();
		pgm = this.gameObject.AddComponent<PhotonGameManager>();
	}

	void Start()
	{
		// A fixed view ID of 1 lets every client address the same view without allocating one.
		this.photonView.viewID = 1;
	}

	void OnApplicationPause( bool pause )
	{
		if( pause )
		{
			// Exit delay is only requested while the connection state is not DISCONNECT; resuming always
			// cancels it.
			if(pcm.state != PhotonConnectManager.State.DISCONNECT)
			{
				NativeUtilLib.ExitDelay(60.0f);
			}
		}
		else
		{
			NativeUtilLib.CancelExitDelay();
		}
	}
}
