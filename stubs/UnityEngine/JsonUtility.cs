// Stand-in for Unity's JsonUtility: FromJson fills a new object's serialized fields (public or
// [SerializeField]) from the JSON object's keys of the same names; other keys are ignored.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		public static T FromJson<T>(string json)
		{
			if (string.IsNullOrEmpty(json)) return default(T);
			using (JsonDocument doc = JsonDocument.Parse(json))
			{
				if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
				return (T)Read(doc.RootElement, typeof(T));
			}
		}

		static object Read(JsonElement e, Type type)
		{
			if (e.ValueKind == JsonValueKind.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (type == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
			if (type == typeof(bool)) return e.ValueKind == JsonValueKind.True || (e.ValueKind == JsonValueKind.Number && e.GetDouble() != 0);
			if (type.IsEnum) return Enum.ToObject(type, (long)Number(e));
			if (type.IsPrimitive) return Convert.ChangeType(Number(e), type, CultureInfo.InvariantCulture);
			if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
			{
				Type et = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
				if (e.ValueKind == JsonValueKind.Array)
					foreach (JsonElement item in e.EnumerateArray()) list.Add(Read(item, et));
				if (!type.IsArray) return list;
				Array a = Array.CreateInstance(et, list.Count);
				list.CopyTo(a, 0);
				return a;
			}
			// Any class or struct is built and filled here, whether or not it is marked
			// [Serializable]; Unity fills a nested field only when the field's type is so marked,
			// though the type passed to FromJson need not be.
			object o = Activator.CreateInstance(type, true);
			if (e.ValueKind != JsonValueKind.Object) return o;
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
					JsonElement v;
					if (e.TryGetProperty(f.Name, out v)) f.SetValue(o, Read(v, f.FieldType));
				}
			return o;
		}

		static double Number(JsonElement e)
		{
			if (e.ValueKind == JsonValueKind.Number) return e.GetDouble();
			if (e.ValueKind == JsonValueKind.True) return 1;
			if (e.ValueKind == JsonValueKind.String)
			{
				double d;
				if (double.TryParse(e.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return d;
			}
			return 0;
		}
	}
}
