using System.Collections.Generic;
using System.IO;

/// <summary>
/// Binary writing convenience functions.
/// </summary>

public static class BinaryExtensions
{
	#region Windows Phone memory leak hack

    static Dictionary<byte, object[]> mTemp = new Dictionary<byte, object[]>();

	/// <summary>
	/// Retrieve a cached array value from the temp cache.
	/// </summary>

	static object[] GetTempBuffer (int count)
	{
		object[] values;

		// Counts above 255 cannot be a byte key, so they get a fresh array that is not cached.
		if (count > byte.MaxValue) return new object[count];

		// One shared array per length; callers must copy the result before the next call with the
		// same length overwrites it.
		if (!mTemp.TryGetValue((byte)count, out values))
		{
			values = new object[count];
			mTemp[(byte)count] = values;
		}
		return values;
	}

	#endregion

	/// <summary>
	/// Read an array length, making sure it is not negative and does not exceed the remaining data.
	/// </summary>

	static int ReadCount (BinaryReader reader)
	{
		int count = TNet.Serialization.ReadInt(reader);
		Stream s = reader.BaseStream;
		// On seekable streams each element needs at least one byte, so a count larger than the
		// remaining bytes must be corrupt.
		if (count < 0 || (s.CanSeek && count > s.Length - s.Position))
			throw new InvalidDataException("Invalid array length: " + count);
		return count;
	}

	#region Binary Serialization / Deserialization

	/// <summary>
	/// Write an array of values.
	/// </summary>

	static public void WriteArray (this System.IO.BinaryWriter bw, params object[] objs)
	{
		TNet.Serialization.WriteInt(bw, objs.Length);
		if (objs.Length == 0) return;

		for (int i = 0, imax = objs.Length; i < imax; ++i)
		{
			TNet.Serialization.WriteObject(bw, objs[i]);
		}
	}

	/// <summary>
	/// Read a specified number of values
	/// </summary>

	static public object[] ReadArray (this System.IO.BinaryReader reader)
	{
		int len = ReadCount(reader);
		// An empty array reads back as null, not as a zero-length array.
		if (len == 0) return null;

		object[] arr = GetTempBuffer(len);
		for (int i = 0; i < len; ++i) arr[i] = TNet.Serialization.ReadObject(reader);
		return arr;
	}

	/// <summary>
	/// Read an array of values.
	/// </summary>

	static public object[] ReadArray (this System.IO.BinaryReader reader, object obj)
	{
		// The extra slot holds obj at index 0, so the result is the leading object plus len - 1
		// read values.
		int len = ReadCount(reader) + 1;
		object[] arr = GetTempBuffer(len);
		arr[0] = obj;
		for (int i = 1; i < len; ++i) arr[i] = TNet.Serialization.ReadObject(reader);
		return arr;
	}

	/// <summary>
	/// Combine the specified object list.
	/// </summary>

	static public object[] CombineArrays (object obj, params object[] objs)
	{
		int len = objs.Length;
		// Shares the cached buffer, so the combined array is only valid until the next call that
		// uses the same length.
		object[] arr = GetTempBuffer(len + 1);
		arr[0] = obj;
		for (int i = 0; i < len; ++i) arr[i + 1] = objs[i];
		return arr;
	}

	#endregion
}
