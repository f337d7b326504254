using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using PELSARA;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

public class GameTests
{
	readonly StringWriter output = new StringWriter ();

	public GameTests ()
	{
		NewDevice ();
		Console.SetOut (output);
		StopServer ();
	}

	/// <summary>
	/// Returns the previous folder so a test can act as a second device in a fresh folder and then
	/// switch back. PlayerPrefs reloads by itself whenever the folder changes.
	/// </summary>
	static string NewDevice ()
	{
		string previous = Application.persistentDataPath;
		Application.persistentDataPath = Directory.CreateTempSubdirectory ().FullName;
		return previous;
	}

	/// <summary>
	/// Port 0 lets the system pick a free port, and the listener is stopped at once, so only the
	/// number is kept.
	/// </summary>
	static int FreePort ()
	{
		TcpListener listener = new TcpListener (IPAddress.Loopback, 0);
		listener.Start ();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop ();
		return port;
	}

	/// <summary>
	/// The server reads data.json and the Admin files from the build output folder. Servers started
	/// earlier keep running, and only the proxy moves.
	/// </summary>
	static void StartServer ()
	{
		int port = FreePort ();
		Backend.Server.Start (port, AppContext.BaseDirectory);
		HttpClient.DefaultProxy = new WebProxy ("http://127.0.0.1:" + port);
	}

	/// <summary>
	/// Requests then fail to connect, and WWW reports that failure as an error.
	/// </summary>
	static void StopServer ()
	{
		HttpClient.DefaultProxy = new WebProxy ("http://127.0.0.1:" + FreePort ());
	}

	[Fact]
	public void AnalyticsStartsWithTheAppKey ()
	{
		GameScene scene = new GameScene ("Ash", 1);
		Scene.Load (scene.analytics);
		Assert.Contains ("example-app-key", output.ToString ());
	}

	[Fact]
	public void AdDownloadCachesOtherGamesAndTheirImages ()
	{
		StartServer ();
		GameScene scene = new GameScene ("Ash", 1);
		Scene.Load (scene.ads, scene.getAds);
		scene.ads.LoadFromCache ();
		Assert.Equal (new[] { "5", "6" }, scene.ads.AllAddvertisement.Select (a => a.getGameID ()));
		byte[] image = File.ReadAllBytes (AppContext.BaseDirectory + "Admin/blank.png");
		Assert.All (scene.ads.AllAddvertisement, a => Assert.Equal (image, File.ReadAllBytes (a.getRelatedImagePath ())));
		Advertisement outside = new Advertisement ("../" + Guid.NewGuid (), "blank.png", "", "");
		scene.ads.StartCoroutine (outside.dowloadAndSaveImg ());
		Assert.False (File.Exists (outside.getRelatedImagePath ()));
		Advertisement missing = new Advertisement ("9", "missing.png", "", "");
		scene.ads.StartCoroutine (missing.dowloadAndSaveImg ());
		Assert.False (File.Exists (missing.getRelatedImagePath ()));
	}

	static GameScene SceneWithCachedAds ()
	{
		GameScene scene = new GameScene ("Ash", 1);
		scene.ads.Save (new List<Advertisement> { new Advertisement ("1", "", "https://play.example/1", ""), new Advertisement ("2", "", "https://play.example/2", "") });
		File.WriteAllBytes (Application.persistentDataPath + "/1.png", new byte[] { 1 });
		File.WriteAllBytes (Application.persistentDataPath + "/2.png", new byte[] { 2 });
		return scene;
	}

	[Fact]
	public void FollowOpensTheShownAdAndNoAdShowsAfter ()
	{
		GameScene scene = SceneWithCachedAds ();
		Scene.Load (scene.ads);
		Assert.True (scene.ads.AddvertisementPanelGO.activeSelf);
		byte shown = scene.ads.AdImage.sprite.texture.EncodeToPNG () [0];
		scene.follow.onClick.Invoke ();
		Assert.Contains ("Open URL: https://play.example/" + shown, output.ToString ());
		Assert.False (scene.ads.AddvertisementPanelGO.activeSelf);
		scene.ads.ShowAdd ();
		Assert.False (scene.ads.AddvertisementPanelGO.activeSelf);
	}

	[Fact]
	public void CloseClosesThePanelAndAnAdWithoutImageShowsNone ()
	{
		GameScene scene = SceneWithCachedAds ();
		Scene.Load (scene.ads);
		scene.close.onClick.Invoke ();
		Assert.False (scene.ads.AddvertisementPanelGO.activeSelf);
		File.Delete (Application.persistentDataPath + "/1.png");
		File.Delete (Application.persistentDataPath + "/2.png");
		scene.ads.ShowAdd ();
		Assert.False (scene.ads.AddvertisementPanelGO.activeSelf);
	}

	[Fact]
	public void ClicksInShortForm ()
	{
		Assert.Equal ("999", CliksConventor.ClicksToString (999));
		Assert.Equal ("1.5K", CliksConventor.ClicksToString (1500));
		Assert.Equal ("16M", CliksConventor.ClicksToString (16000000));
		Assert.Equal ("1.23B", CliksConventor.ClicksToString (1234567890));
		Assert.Equal ("2500T", CliksConventor.ClicksToString (2.5e15));
	}

	[Fact]
	public void RegistrationKeepsTheServersId ()
	{
		// With no server reachable, the first run cannot register, so PlayerIsCreated is never
		// written.
		new GameScene ("Ash Ketchum", 1500).Load ();
		Assert.False (PlayerPrefs.HasKey ("PlayerIsCreated"));
		StartServer ();
		// Misty registers first from another folder and gets id 1. When Ash registers, the server
		// therefore answers with its player count, 2, and the test expects that value to be saved
		// as Ash's ID.
		string device = NewDevice ();
		new GameScene ("Misty", 10).Load ();
		Application.persistentDataPath = device;
		new GameScene ("Ash Ketchum", 1500).Load ();
		Assert.Equal (1, PlayerPrefs.GetInt ("PlayerIsCreated"));
		GameScene later = new GameScene ("Ash Ketchum", 1500);
		// Loading only the game component reads the saved player back without contacting the
		// server.
		Scene.Load (later.game);
		Assert.Equal (2, later.game.curPlayer.ID);
	}

	[Fact]
	public void LaterRunUpdatesTheScoreAndShowsTheScoreboard ()
	{
		StartServer ();
		string device = NewDevice ();
		new GameScene ("Misty", 20000000).Load ();
		Application.persistentDataPath = device;
		new GameScene ("Ash", 1500).Load ();
		// Misty is player 1 with 20M and Ash is player 2. With 16M for Ash, the board is expected
		// to read MISTY 20M, ASH 16M, with Ash at position 2.
		GameScene scene = new GameScene ("Ash", 16000000);
		scene.Load ();
		Assert.Equal (new[] { "MISTY", "ASH", null }, scene.backend.ScoreNames.Take (3).Select (t => t.text));
		Assert.Equal (new[] { "20M", "16M" }, scene.backend.ScoresScore.Take (2).Select (t => t.text));
		Assert.Equal ("2", scene.backend.yourPostitionText.text);
		// 30M beats Misty's 20M, so the next scoreboard load must put Ash first, at position 1.
		scene.game.curPlayer.maximumClicks = 30000000;
		scene.scores.onClick.Invoke ();
		Assert.Equal (new[] { "ASH", "MISTY" }, scene.backend.ScoreNames.Take (2).Select (t => t.text));
		Assert.Equal ("1", scene.backend.yourPostitionText.text);
		Assert.True (scene.backend.scoreWindow.ScoresPanel.activeSelf);
		StopServer ();
		// Offline, the scoreboard must end with only the error text active.
		scene.scores.onClick.Invoke ();
		Assert.False (scene.backend.scoreWindow.ScoresPanel.activeSelf);
		Assert.False (scene.backend.scoreWindow.Placeholder.activeSelf);
		Assert.True (scene.backend.scoreWindow.ErrorText.activeSelf);
	}

	[Fact]
	public void PlayerUnknownToTheServerRegistersAgain ()
	{
		StartServer ();
		GameScene scene = new GameScene ("Ash", 1500);
		scene.Load ();
		// The server never handed out this ID. The test expects the next load to set
		// PlayerIsCreated to 0 and the load after it to register Ash again as the server's second
		// player, id 2.
		scene.game.curPlayer.ID = 99;
		scene.game.Save ();
		new GameScene ("Ash", 1500).Load ();
		Assert.Equal (0, PlayerPrefs.GetInt ("PlayerIsCreated"));
		GameScene later = new GameScene ("Ash", 1500);
		later.Load ();
		Assert.Equal (2, later.game.curPlayer.ID);
	}

	[Fact]
	public void NewsFromTheServerAndFromTheCacheOffline ()
	{
		StartServer ();
		GameScene scene = new GameScene ("Ash", 1);
		scene.Load ();
		string[] news = { "Welcome Thanks for playing blank.png", "Update New levels are out 1" };
		Assert.Equal (news, scene.feeds.AllFeeds.Select (f => f.title + " " + f.message + " " + f.imgURI));
		StopServer ();
		GameScene offline = new GameScene ("Ash", 1);
		offline.Load ();
		Assert.Equal (news, offline.feeds.AllFeeds.Select (f => f.title + " " + f.message + " " + f.imgURI));
	}
}
