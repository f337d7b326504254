/*
 * Fetches the advertisement list from the backend at start-up and hands it to
 * AdvertisementManager. After a successful connectivity check, it posts this game's database ID,
 * parses the JSON array reply and saves it to the cache. It then asks the manager to download any
 * missing images.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;
using System.Collections.Generic;

namespace PELSARA
{
	public class GetAdvertisement : MonoBehaviour
	{
		string advertisementURL = "http://backend.example/Admin/gameScripts/getAllAdGames.php";
		void Awake ()
		{
			// AdvertisementManager.Instance is used later, so the manager must already exist in
			// the scene.
			StartCoroutine (Storage.checkInternetConnection (InitAdvertisement));
		}

		public void InitAdvertisement (bool hasConnection)
		{
			if (hasConnection) {
				StartCoroutine(DownloadAllAdExcept(Storage.GAME_ID_IN_DB.ToString()));
			}
		}

		IEnumerator DownloadAllAdExcept(string gameID){
			WWWForm form = new WWWForm ();
			form.AddField ("gameID" , gameID);
			WWW responce = new WWW (advertisementURL, form);
			yield return responce;

			if (responce.error != null) {
				Debug.Log ("There was an error: " + responce.error);
			} else {
				// Saving must come first, because DownloadAndSaveAdds reloads its list from the
				// cache.
				AdvertisementManager.Instance.Save (ParseString (responce.text));
				AdvertisementManager.Instance.DownloadAndSaveAdds();
				Debug.Log("Downloaded new");
			}
		}

		private List<Advertisement> ParseString (string _str)
		{
			List<Advertisement> adList = new List<Advertisement> ();
			var N = JSON.Parse (_str);

			for (int i = 0; i < N.Count; i++) {
				string gameID = (string)N [i] ["id"];
				// The key names, including the spelling "AdnroidUrl", must match the reply's JSON
				// exactly, or the value comes back empty.
				string gameAndroidURL = (string)N [i] ["AdnroidUrl"];
				string gameIosUrl = (string)N [i] ["IosUrl"];
				string imgURL = (string)N [i] ["ImageURI"];
				Advertisement adn = new Advertisement (gameID, imgURL, gameAndroidURL, gameIosUrl);
				adList.Add (adn);
			}
			return adList;
		}
	}
}
