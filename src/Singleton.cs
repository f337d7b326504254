/*
 * Instance is the object of T whose Awake ran last, and it is null before any has run.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	protected static T mInstance;

	public static T Instance {
		get {
			return mInstance;
		}
	}

	protected virtual void Awake ()
	{
		mInstance = this as T;
	}
}
