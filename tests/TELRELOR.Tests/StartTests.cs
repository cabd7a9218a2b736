using System.Linq;
using UnityEngine;
using Xunit;

namespace TELRELOR.Tests
{
	[Collection("engine")]
	public class StartTests
	{
		[Fact]
		public void ANewPlayerSeesTheTutorialsLobbyValues()
		{
			using (var game = new Game())
			{
				game.Run(2);
				Assert.Equal("Me", game.Text("LevelSelectController/playerNameText"));
				Assert.Equal("LEVEL 1", game.Text("LevelSelectController/levelText"));
				Assert.Equal("10,000", game.Text("LevelSelectController/actualDollarsText"));
				Assert.Equal("35", game.Text("LevelSelectController/actualBrickText"));
			}
		}
	}
}
