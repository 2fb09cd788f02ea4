// Stand-in for the networking plug-in: the local player, the peer settings, the photonView of a
// networked behaviour, a serialization stream over a real queue, the message info and the RPC
// attribute. Nothing goes over a network: the host calls the [PunRPC] methods and
// OnPhotonSerializeView itself, passing a written stream on as a read one (PhotonStream.ToReader).
using System;
using System.Collections.Generic;
using UnityEngine;

public class PhotonPlayer
{
	public int ID;

	public PhotonPlayer(int id) { ID = id; }
}

public class NetworkingPeer
{
	public int QuickResendAttempts;
	public int SentCountAllowance;
}

public static class PhotonNetwork
{
	public static PhotonPlayer player = new PhotonPlayer(1);
	public static NetworkingPeer networkingPeer = new NetworkingPeer();
}

public class PhotonView : UnityEngine.MonoBehaviour
{
	// True when this client owns the object; the host sets it false for a remote player's copy.
	public bool isMine = true;
}

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		PhotonView m_view;

		// The PhotonView on this object, added when there is none.
		public PhotonView photonView
		{
			get
			{
				if (m_view == null)
				{
					m_view = GetComponent<PhotonView>();
					if (m_view == null) m_view = gameObject.AddComponent<PhotonView>();
				}
				return m_view;
			}
		}
	}
}

public class PhotonStream
{
	readonly bool writing;
	readonly Queue<object> data;

	public PhotonStream(bool write) : this(write, null) { }

	public PhotonStream(bool write, object[] incomingData)
	{
		writing = write;
		data = new Queue<object>(incomingData ?? new object[0]);
	}

	public bool isWriting { get { return writing; } }

	public void SendNext(object obj)
	{
		if (!writing) throw new InvalidOperationException("SendNext on a reading stream");
		data.Enqueue(obj);
	}

	public object ReceiveNext()
	{
		if (writing) throw new InvalidOperationException("ReceiveNext on a writing stream");
		if (data.Count == 0) throw new InvalidOperationException("ReceiveNext past the end of the stream");
		return data.Dequeue();
	}

	// A reading stream with what was written here, in order (this stream is left as it is).
	public PhotonStream ToReader()
	{
		return new PhotonStream(false, data.ToArray());
	}
}

public struct PhotonMessageInfo
{
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPCAttribute : Attribute
{
}
