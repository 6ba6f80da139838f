using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class TrainingPresentTests : GameTest
{
	readonly ITestOutputHelper log;
	public TrainingPresentTests(ITestOutputHelper log) { this.log = log; }

	static PlayerState ReachModel()
	{
		PlayerState p = ReachTop();
		Assert.True(Player.Tap("Footer", "OnClickModel"));
		Assert.True(Player.WaitFor(() => Application.loadedLevelName == "Model"));
		Player.Wait(1f);
		return p;
	}

	[Fact]
	public void Explore()
	{
		ReachModel();
		log.WriteLine(Player.Show());
		int id = TCharacter.UnlockedCharacterIds[0];
		bool ok = false;
		APIManager.Instance.ActionTrainingStart(s => ok = true, e => { });
		Assert.True(Player.WaitFor(() => ok));
		var messages = MMessageTraining.FindAll(d => d.CharacterId == id);
		var parts = MParts.FindAll(p => messages.Any(m => m.PartsId == p.Id));
		ModelSceneManager.Instance.LoadScene(ModelSceneManager.SceneName.ModelTrainingScene,
			new Dictionary<string, object> { ["character_id"] = id, ["parts"] = parts, ["message"] = messages });
		Player.Wait(8f);
		log.WriteLine(Player.Show());
	}
}
