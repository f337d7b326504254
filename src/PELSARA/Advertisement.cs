/*
 * Holds one advertised game's ID, image location and store links, and downloads its image once
 * into the local data folder. The local image path is fixed in the constructor from the game ID.
 * The download coroutine must be run by a MonoBehaviour; the manager does this for each ad whose
 * image file is missing.
 */
namespace PELSARA
{
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;
	using System;
	using UnityEngine.UI;

	/// <summary>
	/// Advertisement is allow to store advertisemet related data
	/// </summary>
	[Serializable]
	public class Advertisement
	{
		string gameID = "";
		string imageURI = "";
		string gameAndroidURL = "";
		string gameIosUrl = "";
		string relatedImagePath = "";

		public Advertisement (string _gameID,
		                      string _imageURI,
		                      string _gameAndroidURL,
		                      string _gameIosUrl)
		{
			imageURI = _imageURI;
			gameID = _gameID;
			gameAndroidURL = _gameAndroidURL;
			gameIosUrl = _gameIosUrl;
			// The path is built from the game ID, e.g. ID 12 gives persistentDataPath/12.png.
			// AdvertisementManager.IsExistGameImage rebuilds the same string, so the two must
			// change together.
			relatedImagePath = Application.persistentDataPath + "/" + gameID + ".png";
		}

		public string getGameID ()
		{
			return gameID;
		}

		public string getGameAndroidURL ()
		{
			return gameAndroidURL;
		}

		public string getGameIOSURL ()
		{

			return gameIosUrl;
		}

		public string getRelatedImagePath ()
		{
			return relatedImagePath;
		}

		/// <summary>
		/// Downloads the image and saves it to the related image path
		/// </summary>
		public IEnumerator dowloadAndSaveImg ()
		{
			string fullUrl = "http://backend.example/Admin/" + imageURI;
			WWW www = new WWW (fullUrl);
			yield return www;

			// The file is written only when the request succeeded, no file is already there, and
			// the path resolves inside the data folder. Whatever format arrives is re-encoded as
			// PNG.
			if (www.error == null && !File.Exists (getRelatedImagePath ()) && IsInsideDataFolder (getRelatedImagePath ())) {
				Debug.Log ("Image Created");
				Texture2D texture = www.texture;
				byte[] bytes = texture.EncodeToPNG ();
				File.WriteAllBytes (getRelatedImagePath (), bytes);
			}
		}

		private static bool IsInsideDataFolder (string path)
		{
			string baseDir = Path.GetFullPath (Application.persistentDataPath);
			// A trailing separator is added so that a sibling folder sharing the prefix, such as
			// .../data2 against .../data, is not counted as inside.
			if (!baseDir.EndsWith (Path.DirectorySeparatorChar.ToString ())) {
				baseDir += Path.DirectorySeparatorChar;
			}
			string fullPath = Path.GetFullPath (path);
			// Ordinal comparison, so the check is case-sensitive.
			return fullPath.StartsWith (baseDir, StringComparison.Ordinal);
		}
	}
}
