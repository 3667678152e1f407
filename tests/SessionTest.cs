/*
 * Replays a short scripted session: continue, three taps and a four-second wait clear level 1 and
 * load level 2, and level 1 stays cleared after progress is reloaded.
 */
using System.Linq;
using Xunit;

public class SessionTest
{
	[Fact]
	public void ReadmeSessionClearsLevelOneAndLoadsLevelTwo()
	{
		TestGame.Fresh();
		var session = new Session();
		Assert.Contains("button: New Game", session.Start());
		string[] outputs = new[] { "click MainMenuManager.ContinueGame", "tap 0 1", "tap 0 2", "tap 0 4", "wait 4" }.Select(session.Execute).ToArray();

		Assert.Contains("hero: Knight at (0,1)", outputs[1]);
		Assert.Contains("cleared: yes", outputs[3]);
		Assert.Contains("analytics: level end Level 1", outputs[3] + outputs[4]);
		Assert.StartsWith("scene 2 (level 2)", outputs[4]);
		TestGame.ForgetProgress();
		Assert.True(PlayerDataSaveLoad.Instance.IsLevelCleared(1));
	}
}
