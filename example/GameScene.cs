// The host's part: makes the objects a scene would hold, sets their fields and loads them as the engine does.
using System;
using System.Linq;
using PELSARA;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each component gets its own GameObject, as in a scene, and the public fields let Main and the
/// tests reach those components after Load.
/// </summary>
public class GameScene
{
	public NewGameController game;
	public FeedsManager feeds;
	public AdvertisementManager ads;
	public GetAdvertisement getAds;
	public BackendManager backend;
	public DevToDevHelper analytics;
	public Clicker clicker;
	public Button scores, follow, close;

	public GameScene (string playerName, double clicks)
	{
		game = Make<NewGameController> ("NewGameController");
		feeds = Make<FeedsManager> ("FeedsManager");
		ads = Make<AdvertisementManager> ("AdvertisementManager");
		// Starts inactive, like a closed ad panel, and its activeSelf is what Screen reports as
		// open or closed.
		GameObject panel = Hidden ("AdvertisementPanel");
		panel.AddComponent<EasyTween> ();
		ads.AddvertisementPanelGO = panel;
		ads.AdImage = panel.AddComponent<Image> ();
		// Follow and close are components of the panel object, so Main treats them as on screen
		// only while the panel is active, while scores sits on its own object, which stays active.
		ads.FollowBtn = follow = panel.AddComponent<Button> ();
		close = panel.AddComponent<Button> ();
		close.onClick.AddListener (ads._CloseButtonPanel);
		getAds = Make<GetAdvertisement> ("GetAdvertisement");
		backend = Make<BackendManager> ("BackendManager");
		backend.scoreWindow = Make<ScorePanelWindow> ("ScoreWindow");
		backend.scoreWindow.ScoresPanel = Hidden ("ScoresPanel");
		backend.scoreWindow.Placeholder = Hidden ("Placeholder");
		backend.scoreWindow.ErrorText = Hidden ("ErrorText");
		// Ten name texts and ten score texts, one pair per scoreboard row, with the same index i
		// in both arrays being the same row.
		backend.ScoreNames = Enumerable.Range (0, 10).Select (i => Make<Text> ("Name" + i)).ToArray ();
		backend.ScoresScore = Enumerable.Range (0, 10).Select (i => Make<Text> ("Score" + i)).ToArray ();
		backend.yourPostitionText = Make<Text> ("Position");
		scores = Make<Button> ("Scores");
		scores.onClick.AddListener (backend._LoadScoreBoardContent);
		analytics = Make<DevToDevHelper> ("DevToDevHelper");
		analytics.androidAppKey = "example-app-key";
		analytics.androidAppSecret = "example-app-secret";
		clicker = Make<Clicker> ("Clicker");
		clicker.playerName = playerName;
		clicker.clicks = clicks;
	}

	static T Make<T> (string name) where T : MonoBehaviour, new ()
	{
		return new GameObject (name).AddComponent<T> ();
	}

	static GameObject Hidden (string name)
	{
		GameObject go = new GameObject (name);
		go.SetActive (false);
		return go;
	}

	public void Load ()
	{
		// Scene.Load runs every Awake in this argument order and then every Start.
		// NewGameController therefore sets Instance and reads back the saved player before
		// Clicker, listed last, writes the name and clicks onto it.
		Scene.Load (game, feeds, ads, getAds, backend, analytics, clicker);
	}

	public string Screen ()
	{
		ScorePanelWindow window = backend.scoreWindow;
		string text = "Ad panel: " + (ads.AddvertisementPanelGO.activeSelf ? "open, image of " + ads.AdImage.sprite.texture.EncodeToPNG ().Length + " bytes" : "closed");
		text += "\nNews:" + string.Concat (feeds.AllFeeds.Select (f => "\n  " + f.title + ": " + f.message + " [" + f.imgURI + "]"));
		// Zip pairs each name text with its score text, and rows whose name text is null are left
		// out, so a board holding two players prints two lines.
		text += "\nScores:" + (window.ScoresPanel.activeSelf ? string.Concat (backend.ScoreNames.Zip (backend.ScoresScore).Where (r => r.First.text != null).Select (r => "\n  " + r.First.text + " " + r.Second.text)) : " hidden");
		text += "\nPosition: " + backend.yourPostitionText.text;
		if (window.Placeholder.activeSelf) {
			text += "\nLoading...";
		}
		if (window.ErrorText.activeSelf) {
			text += "\nThe scores could not be loaded.";
		}
		return text;
	}

	public static void Main (string[] args)
	{
		if (args.Length < 2) {
			Console.WriteLine ("usage: Example NAME CLICKS");
			return;
		}
		// double.Parse follows the current culture and throws on text that is not a number.
		GameScene scene = new GameScene (args [0], double.Parse (args [1]));
		scene.Load ();
		Console.WriteLine (scene.Screen ());
		string line;
		while ((line = Console.ReadLine ()) != null) {
			string word = line.Trim ();
			Button button = word == "scores" ? scene.scores : word == "follow" ? scene.follow : word == "close" ? scene.close : null;
			if (button == null) {
				Console.WriteLine ("Buttons: scores, follow, close");
				continue;
			}
			// A listener runs only while its button's object is active, so a button on the closed
			// ad panel cannot be pressed.
			if (button.gameObject.activeSelf) {
				button.onClick.Invoke ();
			} else {
				Console.WriteLine ("That button is not on screen.");
			}
			Console.WriteLine (scene.Screen ());
		}
	}
}

// Stands in for the clicking part of the game: sets the player's name and clicks after the saved player is read back.
public class Clicker : MonoBehaviour
{
	/// <summary>
	/// GameScene's constructor sets these before Load, so they are in place when Awake runs.
	/// </summary>
	public string playerName;
	public double clicks;

	void Awake ()
	{
		NewGameController.Instance.curPlayer.name = playerName;
		NewGameController.Instance.curPlayer.maximumClicks = clicks;
	}
}
