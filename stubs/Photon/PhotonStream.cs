// Stand-in for PUN's PhotonStream: the values one OnPhotonSerializeView writes, or reads back in the same order.
using System.Collections.Generic;
using UnityEngine;

public class PhotonStream
{
	readonly bool mWrite;
	readonly List<object> mData;
	int mReadIndex;

	public PhotonStream (bool write, object[] incomingData)
	{
		mWrite = write;
		mData = incomingData == null ? new List<object>() : new List<object>(incomingData);
	}

	public bool isWriting { get { return mWrite; } }

	internal int Count { get { return mData.Count; } }
	internal object[] ToArray () { return mData.ToArray(); }

	public void SendNext (object obj)
	{
		if (!mWrite) { Debug.LogError("Error: you cannot write/send to a stream that is in reading mode"); return; }
		mData.Add(obj);
	}

	public object ReceiveNext ()
	{
		if (mWrite) { Debug.LogError("Error: you cannot read this stream that you are writing!"); return null; }
		return mData[mReadIndex++];
	}

	public void Serialize (ref Vector3 obj)
	{
		if (mWrite) mData.Add(obj);
		else if (mReadIndex < mData.Count) obj = (Vector3)mData[mReadIndex++];
	}

	public void Serialize (ref Quaternion obj)
	{
		if (mWrite) mData.Add(obj);
		else if (mReadIndex < mData.Count) obj = (Quaternion)mData[mReadIndex++];
	}
}
