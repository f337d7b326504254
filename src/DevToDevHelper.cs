/*
 * Initializes DevToDev analytics on Awake with the Android key and secret set in the Inspector.
 */
using UnityEngine;

public class DevToDevHelper : MonoBehaviour
{
	public string androidAppKey;
	public string androidAppSecret;

	void Awake ()
	{
		DevToDev.Analytics.Initialize (androidAppKey, androidAppSecret);
	}
}
