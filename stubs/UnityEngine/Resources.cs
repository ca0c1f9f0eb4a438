// Engine stand-in for UnityEngine.Resources and TextAsset. Load(path) answers, in this order: an
// asset the host registered under the path (prefabs, which are editor-made); a text file under the
// Resources folder (a TextAsset); a blank placeholder for art whose file under Resources names its
// kind by extension (.mat a Material, .png a Texture2D, .ogg an AudioClip); else null.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly string content;
		public TextAsset(string text) { content = text; }
		public string text { get { return content; } }
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type type)
		{
			Object found;
			if(registered.TryGetValue(path, out found) && found) return type.IsInstanceOfType(found) ? found : null;
			if(loaded.TryGetValue(path, out found) && found) return type.IsInstanceOfType(found) ? found : null;
			string root = StandIn.EngineHost.resourcesPath;
			string dir = Path.GetDirectoryName(Path.Combine(root, path));
			if(!Directory.Exists(dir)) return null;
			foreach(string file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
			{
				string ext = Path.GetExtension(file).ToLowerInvariant();
				Object asset = null;
				if(ext == ".mat") asset = new Material((Shader)null);
				else if(ext == ".png") asset = new Texture2D(2, 2);
				else if(ext == ".ogg") asset = AudioClip.Blank(Path.GetFileName(path));
				else if(ext == ".txt" || ext == ".json" || ext == ".bytes" || ext == ".csv") asset = new TextAsset(File.ReadAllText(file));
				if(asset == null) continue;
				asset.name = Path.GetFileName(path);
				loaded[path] = asset;
				return type.IsInstanceOfType(asset) ? asset : null;
			}
			return null;
		}

		/// <summary>Every object of the type, inactive ones and assets included.</summary>
		public static Object[] FindObjectsOfTypeAll(Type type) { return Loop.Find(type, true); }

		internal static void Reset() { registered.Clear(); loaded.Clear(); }
	}
}
