/*
 * Writes each list as DataContract XML to key.xml in Application.persistentDataPath, replacing any
 * earlier file. TLoadArray gives null when no such file exists, so callers can tell a list that
 * was never saved from an empty one.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using UnityEngine;

public static class SaveLoad
{
	public static void SaveT<T> (List<T> list, string key)
	{
		using (FileStream stream = File.Create (PathOf (key))) {
			new DataContractSerializer (typeof (List<T>)).WriteObject (stream, list);
		}
	}

	public static List<T> TLoadArray<T> (string key)
	{
		if (!File.Exists (PathOf (key))) {
			return null;
		}
		using (FileStream stream = File.OpenRead (PathOf (key))) {
			return (List<T>)new DataContractSerializer (typeof (List<T>)).ReadObject (stream);
		}
	}

	static string PathOf (string key)
	{
		return Path.Combine (Application.persistentDataPath, key + ".xml");
	}
}
