using System.Collections.Generic;
using System.Linq;

namespace World
{
	/// <summary>
	/// One mini-game of the music device: a level of the "Music_device" recipe, the resource paid to
	/// play it and the rewards a win pays once.
	/// </summary>
	public class GameState
	{
		public enum State
		{
			None,
			Started,
			Played,
			Depleted
		}

		public GameState()
		{
		}

		/// <summary>
		/// levelIndex is a position in the recipe's level list.
		/// </summary>
		public GameState(int levelIndex)
		{
			var recipe = ProfileWrapper.Inst.Recipes.All.First(r => ((UserData.Settings.Config)r.Config).Name == "Music_device");
			LevelId = recipe.Config.Levels[levelIndex];
			CState = State.None;
			RqToGather = new QRec(UserData.Settings.Currency.Energy, 1);
		}

		public int LevelId { get; private set; }

		public List<QRec> Rewards { get; set; }

		public int StarNumber { get; set; }

		public State CState { get; private set; }

		public QRec RqToGather { get; private set; }

		public void Start()
		{
			CState = State.Started;
		}

		public void Win()
		{
			if (CState == State.Played || CState == State.Depleted) { return; }

			foreach (var reward in Rewards)
			{
				ProfileWrapper.Inst.Wallet[reward.Type] += reward.Count;
			}
			CState = State.Played;
		}

		public void Loose()
		{
			if (CState == State.Started)
			{
				CState = State.None;
			}
		}
	}
}
