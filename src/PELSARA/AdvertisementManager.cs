/*
 * Shows one cached advertisement in a panel until the player taps its follow button once. Ads are
 * read from the cache and saved to it through SaveLoad under the "advertisement" key. Start waits
 * one frame and then calls ShowAdd, which picks a random cached ad whose image file already
 * exists. Tapping follow opens the ad's URL, closes the panel and stores a PlayerPrefs flag, so no
 * ad is shown on later runs. Images are fetched separately by DownloadAndSaveAdds.
 */
namespace PELSARA
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using System.Collections;
	using UnityEngine.UI;
	using System.IO;

	public class AdvertisementManager : Singleton <AdvertisementManager>
	{
		/// <summary>
		/// Assigned only in InitAddPanel; buttonClick and _CloseButtonPanel read it, so they rely
		/// on a panel having been shown first.
		/// </summary>
		private EasyTween et;

		[Header ("Components")]
		public GameObject AddvertisementPanelGO;
		public Image AdImage;
		public Button FollowBtn;
		[Header ("System")]
		public List<Advertisement> AllAddvertisement = new List<Advertisement> ();
		public string[] gameNames;
	
		public static new AdvertisementManager Instance {
			get {
				return mInstance;
			}
			set {
				mInstance = value;
			}
		}

		#region Base on Start Method

		private IEnumerator Start ()
		{
			// Waiting for the end of the first frame lets other objects finish their own start-up
			// before the panel is opened.
			yield return new WaitForEndOfFrame ();
			ShowAdd ();
		}

		#endregion
	
		/// <summary>
		/// Chooses random add & init panel on the scene
		/// </summary>
		public void ShowAdd ()
		{
			// Set by buttonClick; its stored value is never read, only whether the key exists.
			if (PlayerPrefs.HasKey ("AddPresed")) {
				Debug.Log ("Added showed");
				return;
			}
			LoadFromCache ();
			if (AllAddvertisement != null && AllAddvertisement.Count > 0) {
				// Random.Range with int arguments excludes the upper bound, so a count of 3 picks
				// index 0, 1 or 2.
				Advertisement adnvertisement = AllAddvertisement [UnityEngine.Random.Range (0, AllAddvertisement.Count)];
				// An ad whose image has not been downloaded yet is skipped on this run rather than
				// shown without a picture.
				if (adnvertisement != null && IsExistGameImage (adnvertisement.getGameID ())) {
					InitAddPanel (adnvertisement);
				}
			}
		}

		#region Caching methods
		public void LoadFromCache ()
		{
			// Replaces the whole list with whatever the cache returns, which is why ShowAdd checks
			// for null before using it.
			AllAddvertisement = SaveLoad.TLoadArray<Advertisement> ("advertisement");
		}

		public void Save (List<Advertisement> _array)
		{
			SaveLoad.SaveT<Advertisement> (_array, "advertisement");
		}

		/// <summary>
		/// This methods save & Download add to local communicationData folder
		/// </summary>
		public void DownloadAndSaveAdds ()
		{
			// Reloads first, so a list saved just before this call is the one used for downloads.
			LoadFromCache ();
			foreach (var ad in AllAddvertisement) {
				if (!IsExistGameImage (ad.getGameID ())) {
					// One download coroutine per missing image, all running on this component at
					// the same time.
					StartCoroutine (ad.dowloadAndSaveImg ());
				} else {
					Debug.Log ("Image already donwloaded");
				}
			}
		}
		#endregion

		private Sprite CreateSprite (Advertisement add)
		{
			// The 2x2 size is only a starting value; LoadImage resizes the texture to the
			// dimensions in the file.
			Texture2D texture = new Texture2D (2, 2);

			byte[] fileData = File.ReadAllBytes (add.getRelatedImagePath ());
			texture.LoadImage (fileData);
			// The sprite covers the whole texture with its pivot in the centre.
			return Sprite.Create (texture, new Rect (0f, 0f, texture.width, texture.height), new Vector2 (0.5f, 0.5f));
		}

		/// <summary>
		/// Init the add panel with animation and creat new sprite for image fom saved file
		/// </summary>
		private void InitAddPanel (Advertisement add)
		{
			et = AddvertisementPanelGO.GetComponent<EasyTween> ();
			// Status false is set before playing the animation here, and true in the closing
			// paths.
			et.animationParts.SetStatus (false);
			et.OpenCloseObjectAnimation ();

			// The Android URL is the one opened on every platform.
			string url = add.getGameAndroidURL ();
			// Take url and init game.
			FollowBtn.onClick.AddListener (() => {
				buttonClick (url);
			});
			AdImage.sprite = CreateSprite (add);
		}

		private void buttonClick (string url)
		{
			Application.OpenURL (url);
			// Closes the panel the same way as _CloseButtonPanel, then sets the flag that stops
			// ShowAdd on later runs.
			et.animationParts.SetStatus (true);
			et.OpenCloseObjectAnimation ();
			PlayerPrefs.SetString ("AddPresed", "justEmptyString");
			PlayerPrefs.Save ();
		}

		/// <summary>
		/// Close button public trigered for closing add panel
		/// </summary>
		public void _CloseButtonPanel ()
		{
			et.animationParts.SetStatus (true);
			et.OpenCloseObjectAnimation ();
		}

		public bool IsExistGameImage (string gameID)
		{
			string path = Application.persistentDataPath + "/" + gameID + ".png";
			if (File.Exists (path)) {
				return true;
			}
			return false;
		}
	}

}
