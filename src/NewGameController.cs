/*
 * Keeps the current player in a singleton. Awake swaps the blank Player for the first one saved
 * under the key player, and Save writes it back as a one-item list.
 */
using System;
using System.Collections.Generic;

public class NewGameController : Singleton<NewGameController>
{
	public Player curPlayer = new Player ();

	protected override void Awake ()
	{
		base.Awake ();
		List<Player> saved = SaveLoad.TLoadArray<Player> ("player");
		if (saved != null) {
			curPlayer = saved [0];
		}
	}

	public void Save ()
	{
		SaveLoad.SaveT (new List<Player> { curPlayer }, "player");
	}
}

[Serializable]
public class Player
{
	public string name;
	public double maximumClicks;
	public int ID;
}
