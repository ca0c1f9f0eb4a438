// Stand-in for the JSONObject library (namespace JSON) that the save code uses: a tree of JSON
// values built and read by the game, whose parsing and printing are handed to System.Text.Json.
// Print() followed by new JSONObject(text) gives back the same structure and values.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace JSON
{
	public class JSONObject
	{
		public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL, BAKED }

		public Type type = Type.NULL;
		public List<JSONObject> list;	// values of an array, or of an object (in the order of keys)
		public List<string> keys;		// field names of an object
		public string str;				// text of a STRING (and raw JSON of a BAKED)
		public float n;
		public long i;
		public bool useInt;				// the number was given or read as an integer
		public bool b;

		public JSONObject() { }
		public JSONObject(Type t)
		{
			type = t;
			if(t == Type.ARRAY || t == Type.OBJECT) list = new List<JSONObject>();
			if(t == Type.OBJECT) keys = new List<string>();
		}
		// Parses a JSON text; an empty or malformed text gives a NULL object.
		public JSONObject(string json)
		{
			if(string.IsNullOrWhiteSpace(json)) return;
			try
			{
				using(JsonDocument doc = JsonDocument.Parse(json)) CopyFrom(doc.RootElement);
			}
			catch(JsonException) { type = Type.NULL; list = null; keys = null; str = null; }
		}

		void CopyFrom(JsonElement e)
		{
			switch(e.ValueKind)
			{
				case JsonValueKind.Object:
					type = Type.OBJECT; list = new List<JSONObject>(); keys = new List<string>();
					foreach(JsonProperty p in e.EnumerateObject()) { JSONObject v = new JSONObject(); v.CopyFrom(p.Value); SetField(p.Name, v); }
					break;
				case JsonValueKind.Array:
					type = Type.ARRAY; list = new List<JSONObject>();
					foreach(JsonElement item in e.EnumerateArray()) { JSONObject v = new JSONObject(); v.CopyFrom(item); list.Add(v); }
					break;
				case JsonValueKind.String: type = Type.STRING; str = e.GetString(); break;
				case JsonValueKind.Number:
					type = Type.NUMBER;
					if(e.TryGetInt64(out i)) { useInt = true; n = i; }
					else { double d = e.GetDouble(); n = (float)d; i = (long)d; }
					break;
				case JsonValueKind.True: type = Type.BOOL; b = true; break;
				case JsonValueKind.False: type = Type.BOOL; b = false; break;
				default: type = Type.NULL; break;
			}
		}

		public static implicit operator bool(JSONObject o) { return o != null; }

		public int Count { get { return list == null ? 0 : list.Count; } }
		public JSONObject this[int index] { get { return list[index]; } set { list[index] = value; } }

		static JSONObject Number(long v) { JSONObject o = new JSONObject(Type.NUMBER); o.i = v; o.n = v; o.useInt = true; return o; }
		static JSONObject Number(float v) { JSONObject o = new JSONObject(Type.NUMBER); o.n = v; o.i = (long)v; return o; }
		static JSONObject Bool(bool v) { JSONObject o = new JSONObject(Type.BOOL); o.b = v; return o; }
		static JSONObject Text(string v) { if(v == null) return new JSONObject(Type.NULL); JSONObject o = new JSONObject(Type.STRING); o.str = v; return o; }

		// Array elements. A NULL object becomes an array on its first element.
		public void Add(JSONObject obj)
		{
			if(type == Type.NULL) { type = Type.ARRAY; list = new List<JSONObject>(); }
			if(type != Type.ARRAY) throw new System.InvalidOperationException("JSONObject.Add on a " + type);
			list.Add(obj ?? new JSONObject(Type.NULL));
		}
		public void Add(int val) { Add(Number(val)); }
		public void Add(uint val) { Add(Number(val)); }
		public void Add(float val) { Add(Number(val)); }
		public void Add(string val) { Add(Text(val)); }

		// Object fields. A NULL object becomes an object on its first field; a name already present
		// gets the new value in its place, so a printed object never repeats a name.
		public void AddField(string name, JSONObject obj) { SetField(name, obj); }
		public void AddField(string name, int val) { SetField(name, Number(val)); }
		public void AddField(string name, uint val) { SetField(name, Number(val)); }
		public void AddField(string name, bool val) { SetField(name, Bool(val)); }
		public void AddField(string name, string val) { SetField(name, Text(val)); }
		public void SetField(string name, JSONObject obj)
		{
			if(type == Type.NULL) { type = Type.OBJECT; list = new List<JSONObject>(); keys = new List<string>(); }
			if(type != Type.OBJECT) throw new System.InvalidOperationException("JSONObject.AddField on a " + type);
			obj = obj ?? new JSONObject(Type.NULL);
			int at = keys.IndexOf(name);
			if(at >= 0) list[at] = obj;
			else { keys.Add(name); list.Add(obj); }
		}

		public JSONObject GetField(string name)
		{
			if(type != Type.OBJECT) return null;
			int at = keys.IndexOf(name);
			return at < 0 ? null : list[at];
		}

		// Typed reads: the field is copied into the variable when present with a fitting value, and
		// the result says whether it was; otherwise the variable keeps its value.
		public bool GetField(ref int field, string name) { long v; if(!ReadInt(name, out v)) return false; field = (int)v; return true; }
		public bool GetField(ref uint field, string name) { long v; if(!ReadInt(name, out v)) return false; field = (uint)v; return true; }
		public bool GetField(ref bool field, string name) { JSONObject f = GetField(name); if(f == null || f.type != Type.BOOL) return false; field = f.b; return true; }
		public bool GetField(ref string field, string name) { JSONObject f = GetField(name); if(f == null || f.type != Type.STRING) return false; field = f.str; return true; }
		bool ReadInt(string name, out long v)
		{
			JSONObject f = GetField(name);
			v = 0;
			if(f == null || f.type != Type.NUMBER) return false;
			v = f.useInt ? f.i : (long)f.n;
			return true;
		}

		static readonly JsonWriterOptions writerOptions = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		public string Print() { return Print(false); }
		public string Print(bool pretty)
		{
			using(MemoryStream mem = new MemoryStream())
			{
				JsonWriterOptions options = writerOptions;
				options.Indented = pretty;
				using(Utf8JsonWriter w = new Utf8JsonWriter(mem, options)) Write(w);
				return Encoding.UTF8.GetString(mem.ToArray());
			}
		}
		public override string ToString() { return Print(); }

		// A float keeps a decimal point or exponent, so it reads back as a float, not an integer.
		static string FloatText(float v)
		{
			string t = v.ToString("R", CultureInfo.InvariantCulture);
			return t.IndexOfAny(new[] { '.', 'E', 'e' }) < 0 ? t + ".0" : t;
		}

		void Write(Utf8JsonWriter w)
		{
			switch(type)
			{
				case Type.OBJECT:
					w.WriteStartObject();
					for(int k = 0; k < list.Count; k++) { w.WritePropertyName(keys[k]); list[k].Write(w); }
					w.WriteEndObject();
					break;
				case Type.ARRAY:
					w.WriteStartArray();
					foreach(JSONObject v in list) v.Write(w);
					w.WriteEndArray();
					break;
				case Type.STRING: w.WriteStringValue(str); break;
				case Type.NUMBER:
					if(useInt) w.WriteNumberValue(i);
					else if(float.IsFinite(n)) w.WriteRawValue(FloatText(n));
					else w.WriteNullValue();	// JSON has no NaN or infinity
					break;
				case Type.BOOL: w.WriteBooleanValue(b); break;
				case Type.BAKED: w.WriteRawValue(str ?? "null"); break;
				default: w.WriteNullValue(); break;
			}
		}
	}
}
