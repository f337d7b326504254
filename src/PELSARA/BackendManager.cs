/*
 * Sends the player's score to a backend, shows the leaderboard and the player's rank, and loads
 * news feeds. Awake reads a "player created" flag from PlayerPrefs. Start then creates a
 * server-side player, or updates the existing one, using data from
 * NewGameController.Instance.curPlayer. Requests are signed with an MD5 hash of their fields plus
 * a key. A successful create stores the returned player ID. A successful update reloads the scores
 * and the rank. Feeds come from the server when a connectivity check succeeds and from
 * FeedsManager's cache when it fails.
 */
using System;
using UnityEngine;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Text;

namespace PELSARA
{
	public class BackendManager : MonoBehaviour
	{
		[Header ("System")]
		public PlatformType platformType;
		public ScorePanelWindow scoreWindow;
		public bool PlayerIsCreated;


		[Header ("UI")]
		public Text[] ScoreNames;
		public Text[] ScoresScore;
		public Text yourPostitionText;

		[Header ("Feeds")]
		public List<Feed> ServerMessages = new List<Feed> ();

		/// <summary>
		/// strings for post methods addScore, updateScore
		/// </summary>
		private string secretKey = "YOUR_SECRET_KEY";
		string addScoreURL = "http://backend.example/pokemonclicker/GameScripts/addScore.php";
		string updateURL = "http://backend.example/pokemonclicker/GameScripts/updateScore.php";
		/// <summary>
		/// string for get methods (highscore , postion, and more ...)
		/// </summary>
		string highscoreURL = "http://backend.example/pokemonclicker/GameScripts/display.php?";
		string positionURL = "http://backend.example/pokemonclicker/GameScripts/position.php?";
		string feedURL = "http://backend.example/Admin/gameScripts/getAllFeeds.php?";
		/// <summary>
		/// For temporary storage of all scores 
		/// </summary>
		public List<ScoreUser> scoresList = new List<ScoreUser> ();


		void Awake ()
		{
			Load ();
		}

		void Start ()
		{
			// The connectivity result only decides where the feeds come from; the score requests
			// below run regardless.
			StartCoroutine (checkInternetConnection (InitMessage));
			// Set before CreateScores starts, because that coroutine builds its form at once,
			// before its first yield.
			platformType = PlatformType.Android;
			if (PlayerIsCreated) {
				Debug.Log ("Player updated");
				UpdateScoresWrapper ();
			} else {
				Debug.Log ("Player created");
				string name = NewGameController.Instance.curPlayer.name;
				double score = NewGameController.Instance.curPlayer.maximumClicks;
				StartCoroutine (CreateScores (name, score));
			}
		}

		/// <summary>
		/// For the button in UI panel
		/// </summary>
		public void _LoadScoreBoardContent ()
		{
			StartCoroutine (GetScores (NewGameController.Instance.curPlayer.ID));
			UpdateScoresWrapper ();
		}

		public void UpdateScoresWrapper ()
		{
			string name = NewGameController.Instance.curPlayer.name;
			double score = NewGameController.Instance.curPlayer.maximumClicks;
			int id = NewGameController.Instance.curPlayer.ID;
			StartCoroutine (UpdateScore (name, score, id));
			
		}

		#region //---Create/Update Scores---//


		/// <summary>
		/// Create scores (FirstRun)
		/// </summary>
		public IEnumerator CreateScores (string name, double score)
		{
			// The hash input is name, score text and key joined in that order. For example, "ASH",
			// 150 and the key give "ASH150" followed by the key.
			string hash = Md5Sum (name + score + secretKey);

			WWWForm form = new WWWForm ();
			form.AddField ("name", name);
			form.AddField ("score", score.ToString ());
			form.AddField ("platform", platformType.ToString ());
			form.AddField ("hash", hash);

			WWW hs_post = new WWW (addScoreURL, form);
			yield return hs_post;
			
			if (hs_post.error != null) {
				Debug.Log ("There was an error posting the high score: " + hs_post.error);
			} else {
				Debug.Log ("Respons: " + hs_post.text);
				// The response body is expected to be only the new numeric player ID. It is saved
				// through NewGameController, and the created flag is saved through PlayerPrefs.
				NewGameController.Instance.curPlayer.ID = int.Parse (hs_post.text);
				PlayerIsCreated = true;
				Save (PlayerIsCreated);
				NewGameController.Instance.Save ();
			}
		}

		/// <summary>
		/// Update scores 
		/// </summary>
		public IEnumerator UpdateScore (string name, double score, int id)
		{
			// Here the ID is also part of the hash, placed between score and key.
			string hash = Md5Sum (name + score + id + secretKey);

			WWWForm form = new WWWForm ();
			form.AddField ("name", name);
			form.AddField ("score", score.ToString ());
			form.AddField ("id", id.ToString ());
			form.AddField ("hash", hash);

			WWW hs_post = new WWW (updateURL, form);
			yield return hs_post;

			if (!string.IsNullOrEmpty (hs_post.error)) {
				Debug.Log ("There was an error posting the high score: " + hs_post.error);
			} else if (PlayerIsCreated) {
				int playerID = NewGameController.Instance.curPlayer.ID;
				StartCoroutine (GetScores (playerID));
				StartCoroutine (GetPosition (playerID));
			}
			Debug.Log ("Score Updated");
			
		}

		#endregion

		#region //---Load Players Scores---//

		public IEnumerator GetScores (int id)
		{
			Debug.Log ("Loading Scores");
			string hash = Md5Sum (id + secretKey);
			string post_url = highscoreURL + "id=" + id + "&hash=" + hash;
			WWW hs_get = new WWW (post_url);
			// While the request runs only the placeholder is visible. On failure the error text
			// replaces it and the scores panel stays hidden.
			scoreWindow.ScoresPanel.SetActive (false);
			scoreWindow.Placeholder.SetActive (true);
			scoreWindow.ErrorText.SetActive (false);
			yield return hs_get;

			if (hs_get.error != null) {
				print ("There was an error getting the high score: " + hs_get.error);
				scoreWindow.Placeholder.SetActive (false);
				scoreWindow.ErrorText.SetActive (true);
			} else {
				scoreWindow.ScoresPanel.SetActive (true);
				scoreWindow.Placeholder.SetActive (false);
				ParseScores (hs_get.text);
				
			}
		}

		public IEnumerator GetPosition (int id)
		{
			string post_url = positionURL + "id=" + id;
			WWW hs_get = new WWW (post_url);
			yield return hs_get;
			if (hs_get.error == null) {
				yourPostitionText.text = hs_get.text;
			}
		}

		#endregion

		#region //---Helper methods---//

		/// <summary>
		/// Parsing string to simple
		/// </summary>
		private void ParseScores (string str)
		{
			// The leaderboard response is parsed as JSON; accessData handles only a top-level
			// array and ignores anything else.
			JSONObject j = new JSONObject (str);
			accessData (j);
		}

		private void accessData (JSONObject obj)
		{
			switch (obj.type) {
			case JSONObject.Type.ARRAY:
				foreach (JSONObject game in obj.list) {
					// An entry without a name string resets the created flag, so the next Start
					// creates the player again.
					if (game.GetField ("name").str != null) {
						string name = game.GetField ("name").str;
						string score = game.GetField ("score").str;
						scoresList.Add (new ScoreUser (name.ToUpper (), score.ToUpper ()));
					} else {
						PlayerIsCreated = false;
						Save (PlayerIsCreated);
					}
				}
				SetContent ();
				break;
			}
		}

		/// <summary>
		/// Setting all score on panel. 
		/// Convert all string to pretty view sample - 16000000 to 16M
		/// </summary>
		private void SetContent ()
		{
			// The loop covers indexes 0 to Count-2 and the block after it covers the last one.
			// Together every entry fills the Text slot with the same index, e.g. 3 entries fill
			// slots 0, 1 and 2.
			for (int i = 0; i < scoresList.Count - 1; i++) {
				ScoreNames [i].text = scoresList [i].name;
				ScoresScore [i].text = CliksConventor.ClicksToString (double.Parse (scoresList [i].score));
			}
			int last = scoresList.Count - 1;
			if (last >= 0) {
				ScoreNames [last].text = scoresList [last].name;
				ScoresScore [last].text = CliksConventor.ClicksToString (double.Parse (scoresList [last].score));
			}
			StartCoroutine (GetPosition (NewGameController.Instance.curPlayer.ID));
			// The list is cleared after it is displayed, so each load starts empty and entries do
			// not pile up.
			scoresList.Clear ();
		}

		private void InitMessage (bool hasConnection)
		{
			if (hasConnection) {
				Debug.Log ("Downloaded Messages");
				StartCoroutine (GetAllFeeds ());
			} else {
				Debug.Log ("Loaded from Cache");
				FeedsManager.Instance.LoadFromCache ();
			}
		}

		private IEnumerator checkInternetConnection (Action<bool> action)
		{
			WWW www = new WWW ("http://google.com");
			yield return www;
			// Any request error counts as no connection.
			if (www.error != null) {
				action (false);
				
			} else {
				action (true);
			}
		}

		public IEnumerator GetAllFeeds ()
		{
			string id = "6";
			string hash = Md5Sum (id + secretKey);
			string post_url = feedURL + "gameID=" + id + "&hash=" + hash; 
			WWW hs_get = new WWW (post_url);
			yield return hs_get;
			
			if (hs_get.error != null) {
				Debug.Log ("There was an error with get data from db: " + hs_get.error);
			} else {
				ParseStringToFeed (hs_get.text);
			}
		}

		private void ParseStringToFeed (string str)
		{
			if (str.Length > 0) {
				// Records are separated by ';' and fields by '_'. The part after the final ';' is
				// skipped. For example, "A_B;C_D_pic;" yields (A, B, "1") and (C, D, "pic").
				string[] firstArray = str.Split (';');
				for (int i = 0; i < firstArray.Length - 1; i++) {
					string[] secondArray = firstArray [i].Split ('_');
					string title = secondArray [0];
					// Every record needs at least one '_' so that a second field exists.
					string message = secondArray [1];
					string imgURI = "1";
					if (secondArray.Length > 2 && secondArray [2] != null) {
						imgURI = secondArray [2];
					}
					Feed feed = new Feed (title, message, imgURI);
					ServerMessages.Add (feed);
				}
				FeedsManager.Instance.LoadFromServer (ServerMessages);
			} else {
				Debug.Log ("Warrning: DataBase return 0 result's");
			}
		}



		private string Md5Sum (string strToEncrypt)
		{
			UTF8Encoding ue = new UTF8Encoding ();
			byte[] bytes = ue.GetBytes (strToEncrypt);

			// hash bytes
			MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider ();
			byte[] hashBytes = md5.ComputeHash (bytes);

			// Convert the hash bytes to a string (base 16)
			string hashString = "";
			
			for (int i = 0; i < hashBytes.Length; i++) {
				// Each byte becomes two lowercase hex digits, e.g. 10 becomes "0a". Sixteen MD5
				// bytes therefore give 32 characters, and the final PadLeft leaves that unchanged.
				hashString += System.Convert.ToString (hashBytes [i], 16).PadLeft (2, '0');
			}
			
			return hashString.PadLeft (32, '0');
		}

		#endregion

		#region //---SaveLoad---//

		private void Save (bool i)
		{
			int isCreated = i ? 1 : 0;
			PlayerPrefs.SetInt ("PlayerIsCreated", isCreated);
			PlayerPrefs.Save ();
		}

		public void Load ()
		{
			if (PlayerPrefs.HasKey ("PlayerIsCreated")) {
				int isCreated = PlayerPrefs.GetInt ("PlayerIsCreated");
				// With no key saved the field keeps its Inspector value; any stored value other
				// than 1 means not created.
				PlayerIsCreated = isCreated == 1;
			}
		}
		#endregion


		[Serializable]
		public class ScoreUser
		{
			public string name;
			public string score;

			public ScoreUser (string _name, string _score)
			{
				name = _name;
				score = _score;
			}
		}

		public enum PlatformType
		{
			Android,
			Ios,
			WP
		}
	}
}
