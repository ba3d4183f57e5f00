// Stand-in for the Unity engine (UnityEngine): assets loaded by name from the Resources folder beside the
// program, and WWW, which reads local files; there is no network here, so web addresses answer an error.
using System;
using System.IO;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public static class Resources
	{
		// A text file under Resources, named by its path without the extension. Other assets (models, art) are
		// not here: they load as a blank placeholder object, not in the scene, named after the path.
		public static Object Load(string path)
		{
			if (path == null)
				return null;
			string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
			string[] files = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*") : new string[0];
			if (files.Length == 0)
				return new GameObject(Path.GetFileName(path), false);
			return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(files[0]) };
		}

		public static void UnloadUnusedAssets() { }
	}

	// Reads the whole file when made, so a coroutine that yields it goes on in the next frame.
	public sealed class WWW : IDisposable
	{
		public WWW(string url)
		{
			this.url = url;
			if (url.StartsWith("http://") || url.StartsWith("https://"))
				error = "Could not resolve host: there is no network";
			else
			{
				string path = url.StartsWith("file://") ? url.Substring("file://".Length) : url;
				if (File.Exists(path))
					text = File.ReadAllText(path);
				else
					error = "File not found: " + path;
			}
		}

		public string url { get; private set; }
		// The downloaded picture; nothing is downloaded here.
		public Texture2D textureNonReadable { get { return new Texture2D(1, 1); } }

		public void LoadImageIntoTexture(Texture2D texture) { texture.Resize(1, 1); }

		public string text { get; private set; }
		public string error { get; private set; }

		public void Dispose() { }
	}
}
