// Stand-in for TNet's Serialization: compact integers and type-tagged values over BinaryWriter/BinaryReader.
using System;
using System.Collections;
using System.IO;
using UnityEngine;

namespace TNet
{
	public static class Serialization
	{
		// A value is written as its type code, then its data; null is code 0. An array or a TNet.List
		// writes its element type after its own code, then its count and each element as a value.
		static readonly Type[] mTypes = { null, typeof(object), typeof(bool), typeof(byte), typeof(short), typeof(int), typeof(uint),
			typeof(long), typeof(float), typeof(double), typeof(char), typeof(string), typeof(Vector2), typeof(Vector3), typeof(Quaternion), typeof(Color) };
		const byte ArrayCode = 100;
		const byte ListCode = 101;

		/// <summary>Integers from 0 to 254 take one byte; any other takes 255 and then four bytes.</summary>
		public static void WriteInt (this BinaryWriter bw, int val)
		{
			if (val >= 0 && val < 255) bw.Write((byte)val);
			else { bw.Write((byte)255); bw.Write(val); }
		}

		public static int ReadInt (this BinaryReader reader)
		{
			byte b = reader.ReadByte();
			return b < 255 ? b : reader.ReadInt32();
		}

		public static void WriteObject (this BinaryWriter bw, object obj)
		{
			if (obj == null) { bw.Write((byte)0); return; }
			WriteType(bw, obj.GetType());

			if (obj is IList)
			{
				IList list = (IList)obj;
				WriteInt(bw, list.Count);
				foreach (object o in list) WriteObject(bw, o);
			}
			else if (obj is bool) bw.Write((bool)obj);
			else if (obj is byte) bw.Write((byte)obj);
			else if (obj is short) bw.Write((short)obj);
			else if (obj is int) bw.Write((int)obj);
			else if (obj is uint) bw.Write((uint)obj);
			else if (obj is long) bw.Write((long)obj);
			else if (obj is float) bw.Write((float)obj);
			else if (obj is double) bw.Write((double)obj);
			else if (obj is char) bw.Write((char)obj);
			else if (obj is string) bw.Write((string)obj);
			else if (obj is Vector2) { Vector2 v = (Vector2)obj; bw.Write(v.x); bw.Write(v.y); }
			else if (obj is Vector3) { Vector3 v = (Vector3)obj; bw.Write(v.x); bw.Write(v.y); bw.Write(v.z); }
			else if (obj is Quaternion) { Quaternion q = (Quaternion)obj; bw.Write(q.x); bw.Write(q.y); bw.Write(q.z); bw.Write(q.w); }
			else if (obj is Color) { Color c = (Color)obj; bw.Write(c.r); bw.Write(c.g); bw.Write(c.b); bw.Write(c.a); }
			else throw new NotSupportedException("TNet cannot serialize " + obj.GetType());
		}

		public static object ReadObject (this BinaryReader reader)
		{
			byte code = reader.ReadByte();
			if (code == 0) return null;
			Type t = ReadType(reader, code);

			if (t.IsArray)
			{
				int count = ReadInt(reader);
				Array arr = Array.CreateInstance(t.GetElementType(), count);
				for (int i = 0; i < count; ++i) arr.SetValue(ReadObject(reader), i);
				return arr;
			}
			if (typeof(IList).IsAssignableFrom(t))
			{
				int count = ReadInt(reader);
				IList list = (IList)Activator.CreateInstance(t);
				for (int i = 0; i < count; ++i) list.Add(ReadObject(reader));
				return list;
			}
			if (t == typeof(bool)) return reader.ReadBoolean();
			if (t == typeof(byte)) return reader.ReadByte();
			if (t == typeof(short)) return reader.ReadInt16();
			if (t == typeof(int)) return reader.ReadInt32();
			if (t == typeof(uint)) return reader.ReadUInt32();
			if (t == typeof(long)) return reader.ReadInt64();
			if (t == typeof(float)) return reader.ReadSingle();
			if (t == typeof(double)) return reader.ReadDouble();
			if (t == typeof(char)) return reader.ReadChar();
			if (t == typeof(string)) return reader.ReadString();
			if (t == typeof(Vector2)) return new Vector2(reader.ReadSingle(), reader.ReadSingle());
			if (t == typeof(Vector3)) return new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
			if (t == typeof(Quaternion)) return new Quaternion(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
			if (t == typeof(Color)) return new Color(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
			throw new InvalidDataException("TNet cannot read a value of type " + t);
		}

		static void WriteType (BinaryWriter bw, Type t)
		{
			if (t.IsArray) { bw.Write(ArrayCode); WriteType(bw, t.GetElementType()); return; }
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) { bw.Write(ListCode); WriteType(bw, t.GetGenericArguments()[0]); return; }
			int code = Array.IndexOf(mTypes, t);
			if (code < 1) throw new NotSupportedException("TNet cannot serialize " + t);
			bw.Write((byte)code);
		}

		static Type ReadType (BinaryReader reader, byte code)
		{
			if (code == ArrayCode) return ReadType(reader, reader.ReadByte()).MakeArrayType();
			if (code == ListCode) return typeof(List<>).MakeGenericType(ReadType(reader, reader.ReadByte()));
			if (code == 0 || code >= mTypes.Length) throw new InvalidDataException("Unknown TNet type code " + code);
			return mTypes[code];
		}
	}
}
