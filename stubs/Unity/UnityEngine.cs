// Stand-in for the Unity engine: only the members the game's scripts call; no rendering, requests done at once.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public class MonoBehaviour
	{
		public GameObject gameObject { get; internal set; }

		/// <summary>
		/// Runs the whole routine, nested ones included, before returning, whereas Unity runs it
		/// only to the first yield and resumes it on later frames.
		/// </summary>
		public void StartCoroutine (IEnumerator routine)
		{
			try {
				Run (routine);
			} catch (Exception e) {
				Debug.Log (e);
			}
		}

		static void Run (IEnumerator routine)
		{
			while (routine.MoveNext ())
				if (routine.Current is IEnumerator inner)
					Run (inner);
		}

		public static void print (object message) => Debug.Log (message);
	}

	// The engine's scene load: every component's Awake, then every one's Start.
	public static class Scene
	{
		/// <summary>
		/// Calls Awake and Start even when a component's object is inactive, which Unity skips
		/// until the object is activated.
		/// </summary>
		public static void Load (params MonoBehaviour[] components)
		{
			foreach (var c in components)
				Call (c, "Awake");
			foreach (var c in components)
				if (Call (c, "Start") is IEnumerator routine)
					c.StartCoroutine (routine);
		}

		static object Call (MonoBehaviour c, string name)
		{
			var method = c.GetType ().GetMethod (name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			return method?.Invoke (c, null);
		}
	}

	public class GameObject
	{
		public string name;
		public bool activeSelf { get; private set; } = true;
		readonly List<MonoBehaviour> components = new List<MonoBehaviour> ();

		public GameObject (string name) => this.name = name;

		public T AddComponent<T> () where T : MonoBehaviour, new ()
		{
			// Unity calls Awake at once on a component added to an active object, but here only
			// Scene.Load calls it.
			var component = new T { gameObject = this };
			components.Add (component);
			return component;
		}

		public T GetComponent<T> () => components.OfType<T> ().FirstOrDefault ();

		public void SetActive (bool value) => activeSelf = value;
	}

	public static class Debug
	{
		public static void Log (object message) => Console.WriteLine (message);
	}

	public static class Application
	{
		static string dataPath = Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.ApplicationData), "Clicker");

		public static string persistentDataPath {
			get => Directory.CreateDirectory (dataPath).FullName;
			set => dataPath = value;
		}

		public static void OpenURL (string url) => Console.WriteLine ("Open URL: " + url);
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> prefs;
		static string loadedFrom;

		static string PrefsFile => Path.Combine (Application.persistentDataPath, "PlayerPrefs.json");

		static Dictionary<string, string> Prefs {
			get {
				if (loadedFrom != PrefsFile) {
					loadedFrom = PrefsFile;
					prefs = File.Exists (PrefsFile) ? JsonSerializer.Deserialize<Dictionary<string, string>> (File.ReadAllText (PrefsFile)) : new Dictionary<string, string> ();
				}
				return prefs;
			}
		}

		public static bool HasKey (string key) => Prefs.ContainsKey (key);

		public static void SetString (string key, string value) => Prefs [key] = value;

		public static void SetInt (string key, int value) => Prefs [key] = value.ToString ();

		/// <summary>
		/// A missing key throws here, whereas Unity returns 0.
		/// </summary>
		public static int GetInt (string key) => int.Parse (Prefs [key]);

		public static void Save () => File.WriteAllText (PrefsFile, JsonSerializer.Serialize (Prefs));
	}

	public class WWW
	{
		public string text;
		public string error;
		byte[] bytes = new byte[0];

		public WWW (string url) : this (url, null)
		{
		}

		public WWW (string url, WWWForm form)
		{
			try {
				using var client = new HttpClient { Timeout = TimeSpan.FromSeconds (10) };
				var response = form == null ? client.GetAsync (url).Result : client.PostAsync (url, new FormUrlEncodedContent (form.fields)).Result;
				bytes = response.Content.ReadAsByteArrayAsync ().Result;
				text = Encoding.UTF8.GetString (bytes);
				if (!response.IsSuccessStatusCode)
					error = (int)response.StatusCode + " " + response.ReasonPhrase;
			} catch (Exception e) {
				error = e.GetBaseException ().Message;
			}
		}

		public Texture2D texture {
			get {
				var t = new Texture2D (2, 2);
				t.LoadImage (bytes);
				return t;
			}
		}
	}

	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>> ();

		public void AddField (string name, string value) => fields.Add (new KeyValuePair<string, string> (name, value));
	}

	public class WaitForEndOfFrame
	{
	}

	// Keeps the image's bytes; no decoding.
	public class Texture2D
	{
		byte[] data = new byte[0];
		public int width { get; }
		public int height { get; }

		public Texture2D (int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// Returns true for any bytes, whereas Unity returns false for data that is not a PNG or
		/// JPG.
		/// </summary>
		public bool LoadImage (byte[] bytes)
		{
			data = bytes;
			return true;
		}

		public byte[] EncodeToPNG () => data;
	}

	public class Sprite
	{
		public Texture2D texture { get; private set; }

		public static Sprite Create (Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
	}

	public struct Rect
	{
		public Rect (float x, float y, float width, float height)
		{
		}
	}

	public struct Vector2
	{
		public Vector2 (float x, float y)
		{
		}
	}

	public static class Random
	{
		public static int Range (int min, int max) => System.Random.Shared.Next (min, max);
	}

	public class HeaderAttribute : Attribute
	{
		public HeaderAttribute (string header)
		{
		}
	}
}
