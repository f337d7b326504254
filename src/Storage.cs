using System;
using UnityEngine;
using System.Collections;
using System.Security.Cryptography;
using System.Text;

public class Storage : MonoBehaviour
{
	// your game id in db
	public static readonly int GAME_ID_IN_DB = 7;
	#region /// Game Security Key

	public static readonly string SECRET_KEY = "YOUR_SECRET_KEY";
	#endregion

	/// <summary>
	/// Md5Sum the specified strToEncrypt.
	/// Use this for hashing a string.
	/// </summary>
	/// <param name="strToEncrypt">String to hash.</param>
	public static string Md5Sum (string strToEncrypt)
	{
		// Same output format as BackendManager.Md5Sum: 32 lowercase hex characters, so hashes from
		// either match.
		UTF8Encoding ue = new UTF8Encoding ();
		byte[] bytes = ue.GetBytes (strToEncrypt);
		// hash bytes
		MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider ();
		byte[] hashBytes = md5.ComputeHash (bytes);
		// Convert the hash bytes to a string (base 16)
		string hashString = "";
		for (int i = 0; i < hashBytes.Length; i++) {
			hashString += Convert.ToString (hashBytes [i], 16).PadLeft (2, '0');
		}
		return hashString.PadLeft (32, '0');
	}

	public static IEnumerator checkInternetConnection(Action<bool> action){
		WWW www = new WWW("http://google.com");
		// Any error from this one request counts as no connection. The callback runs exactly once,
		// after the request ends.
		yield return www;
		if (www.error != null) {
			action (false);
				
		} else {
			action (true);
		}
	}
}
