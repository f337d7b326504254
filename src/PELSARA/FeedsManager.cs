/*
 * Keeps the news list the game shows. LoadFromServer replaces the list and caches it under the key
 * feeds, and LoadFromCache reads that cache back, or gives an empty list when nothing was saved.
 */
namespace PELSARA
{
	using System;
	using System.Collections.Generic;

	public class FeedsManager : Singleton<FeedsManager>
	{
		public List<Feed> AllFeeds = new List<Feed> ();

		public void LoadFromServer (List<Feed> feeds)
		{
			AllFeeds = feeds;
			SaveLoad.SaveT (feeds, "feeds");
		}

		public void LoadFromCache ()
		{
			AllFeeds = SaveLoad.TLoadArray<Feed> ("feeds") ?? new List<Feed> ();
		}
	}

	[Serializable]
	public class Feed
	{
		public string title;
		public string message;
		public string imgURI;

		public Feed (string _title, string _message, string _imgURI)
		{
			title = _title;
			message = _message;
			imgURI = _imgURI;
		}
	}
}
