/*
 * Keeps the best score seen so far and spreads each new best to storage, the game service, the UI
 * pool and registered listeners. Start reads the stored value, with 0 when nothing is stored.
 * After that, NewScore is the only entry point that changes the value.
 */
using System;
using System.Collections.Generic;

namespace BrataRen.Framework.Services.HiScore
{
	public class HSProvider : IProvider, HighScoreService
	{
		private const string HIGH_SCORE_DB_KEY = "highscore";

		private int _highScore;
		/// <summary>
		/// Each listener appears at most once here, because AddListener ignores duplicates.
		/// </summary>
		private readonly List<Action<int>> _listeners = new List<Action<int>>();


		public HSProvider()
		{

		}

		public void Awake()
		{  }

		public void Start()
		{
			_highScore = GameServices.GetDB().GetInt(HIGH_SCORE_DB_KEY, 0);
		}

		public void Destroy()
		{
		}

		public void NewScore(int score)
		{
			// Only a strictly higher score counts. For example, with a best of 120, NewScore(90)
			// and NewScore(120) change nothing, while NewScore(150) stores, posts and broadcasts
			// 150.
			if (score > _highScore)
			{
				UpdateHighScore (score);
			}
		}

		public int GetHighScore ()
		{
			return _highScore;
		}

		public void AddListener (Action<int> listener)
		{
			if (!_listeners.Contains (listener))
			{
				_listeners.Add (listener);
			}
		}

		public void RemoveListener (Action<int> listener)
		{
			if (_listeners.Contains (listener))
			{
				_listeners.Remove (listener);
			}
		}

		private void OnFacebookLogin() {
		}

		private void UpdateHighScore(int score)
		{
			// The field is set before anything else, so the store, the service and the listeners
			// all read the new best.
			_highScore = score;
			GameServices.GetDB().SetInt(HIGH_SCORE_DB_KEY, _highScore, true);
			GameServices.GetGameService().PostScore(score);
			if (Pools.ui.hasHighScore)
			{
				Pools.ui.highScoreEntity.ReplaceHighScore(score);
			}
			TriggerListeners();
		}

		private void TriggerListeners()
		{
			// Listeners run from a copy, so a listener that adds or removes listeners while it
			// runs does not disturb this loop.
			var list = new List<Action<int>>();
            list.AddRange(_listeners); 
			for (int i = 0; i < list.Count; i++)
			{
				list[i](_highScore);
			}
		}
	}
}
