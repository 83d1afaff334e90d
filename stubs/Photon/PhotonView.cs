// Stands in for PUN classic's PhotonView (a networked view, addressed by viewID on every client) and Photon.MonoBehaviour (a MonoBehaviour with photonView).
using System;
using System.Reflection;

public class PhotonView : UnityEngine.MonoBehaviour
{
	public int viewID;

	// All runs here at once and on the others through the relay; Others and MasterClient go through the relay.
	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		PhotonNetwork.SendRpc(this, methodName, target, parameters ?? new object[0]);
	}

	// Calls the [PunRPC] method of that name on the components of this view's GameObject,
	// with a PhotonMessageInfo appended when the method takes one.
	internal void Execute(string methodName, object[] args, PhotonPlayer sender)
	{
		bool found = false;
		foreach (UnityEngine.MonoBehaviour mb in GetComponents<UnityEngine.MonoBehaviour>()) {
			for (Type t = mb.GetType(); t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (m.Name != methodName || !m.IsDefined(typeof(PunRPC), false)) continue;
					ParameterInfo[] ps = m.GetParameters();
					object[] call = args;
					if (ps.Length == args.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo)) {
						call = new object[ps.Length];
						Array.Copy(args, call, args.Length);
						call[args.Length] = new PhotonMessageInfo(sender);
					} else if (ps.Length != args.Length) continue;
					found = true;
					PhotonNetwork.Invoke(mb, m, call);
				}
			}
		}
		if (!found) UnityEngine.Debug.LogError("PhotonView " + viewID + ": no [PunRPC] method " + methodName + " for " + args.Length + " arguments");
	}
}

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
	}
}
