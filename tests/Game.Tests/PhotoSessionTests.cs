using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Cut 11001: critical point (0,120) range 80; pleasing mood point (-60,80) and displeasing (60,40), range 60.</summary>
public class PhotoSessionTests : GameTest
{
	const int CutId = 11001;

	/// <summary>A player past the tutorial with cut 11001 unlocked, in its session as the player starts it: the Model tab,
	/// the model, the photo session, the situation, the cut, "yes" (ActionCutStart); played with a steady hand (no shake).</summary>
	static ModelPhotoSessionScene Enter(out PlayerState player)
	{
		player = ReachTop();
		lock (GameServerHost.State) {
			player.Cuts[CutId] = 1;
		}
		StartGame();
		TapUntil("Footer", () => Application.loadedLevelName == "Model", "OnClickModel");
		TapUntil("UIModelSelectButton(Clone)", () => Player.Find("ModelActionSelectScene") != null);
		TapUntil("ModelActionSelectScene", () => Player.Find("UISituationPage(Clone)/right") != null, "OnClickPhotoSessionButton");
		TapUntil("UISituationPage(Clone)/right", () => Player.Find("UICutPage(Clone)/left") != null);
		TapUntil("UICutPage(Clone)/left", () => Player.Find("DoubleMessageWindow(Clone)") != null);
		var scene = ModelSceneManager.Instance.GetComponentsInChildren<ModelPhotoSessionScene>(true)[0];
		TapUntil("DoubleMessageWindow(Clone)", () => scene.gameObject.activeSelf && State(scene) == "Ready", "OnClickLeft");
		scene.photoSession.positionAmount = 0f;
		scene.photoSession.rotationAmount = 0f;
		return scene;
	}

	/// <summary>Taps (where the screen takes it) until the condition holds.</summary>
	static void TapUntil(string path, System.Func<bool> done, string message = "OnClick")
	{
		Assert.True(Player.WaitFor(() => done() || Player.Tap(path, message) && false));
	}

	static string State(ModelPhotoSessionScene scene)
	{
		return scene.GetComponent<PlayMakerFSM>().ActiveStateName;
	}

	/// <summary>Drags the model so that its point (x, y) comes under the centre of the screen.</summary>
	static void Aim(UIPhotoSession ps, float x, float y)
	{
		Player.Drag(320, 480, 320 - ps.scale * x - ps.x, 480 - ps.scale * y - ps.y);
	}

	static void Shoot()
	{
		Assert.True(Player.Tap("shotButton"));
	}

	/// <summary>Back (taken once her lines are over), "yes", and the session ends and returns.</summary>
	static void End(ModelPhotoSessionScene scene)
	{
		Assert.True(Player.WaitFor(() => Player.Tap("ModelPhotoSessionScene", "OnClickBackButton") && State(scene) == "ConfirmBack"));
		Assert.True(Player.Tap("DoubleMessageWindow(Clone)", "OnClickLeft"));
		Assert.True(Player.WaitFor(() => !scene.gameObject.activeSelf));
	}

	[Fact]
	public void SessionShotsReachCutEndWithPhotosAndPose()
	{
		var scene = Enter(out PlayerState player);
		lock (GameServerHost.State) {
			Assert.Equal(80, player.PlayPoint);
		}
		var ps = scene.photoSession;
		Player.Pinch(320, 480, 100, 400);
		Assert.True(ps.scale >= ModelPhotoSessionScene.MOOD_SCALE);
		Aim(ps, -100f, 60f);
		Shoot();
		Assert.Equal("019%", scene.lblPercent.text);
		float x = ps.x, y = ps.y, zoom = ps.scale;
		Aim(ps, 300f, -300f);
		Shoot();
		Assert.Equal("02 / 08", scene.lblMemory.text);
		Assert.True(Player.WaitFor(() => Player.Find("UIPhotoSessionState(Clone)") == null, 5f));
		End(scene);
		lock (GameServerHost.State) {
			Assert.Equal(2, player.Photos.Count);
			var photo = player.Photos.Values.Single(p => (int)p["photo_id"] == 1);
			Assert.Equal(CutId, (int)photo["cut_id"]);
			Assert.Equal(x, (double)photo["position_x"], 0.051);
			Assert.Equal(y, (double)photo["position_y"], 0.051);
			Assert.Equal(zoom, (double)photo["zoom_value"], 0.051);
		}
		Assert.Equal(2, UserDataManager.Instance.Photo.Count);
	}

	[Fact]
	public void ShotAfterATwistStoresTheTurn()
	{
		var scene = Enter(out PlayerState player);
		Player.Twist(320, 480, 100, 0, 60);
		float angle = scene.photoSession.angle;
		Assert.InRange(angle, 60f, 120f); // twice the fingers' turn, less the step that sets the gesture
		Shoot();
		End(scene);
		lock (GameServerHost.State) {
			Assert.Equal(angle, (double)player.Photos.Values.Single()["rotation"], 0.051);
		}
	}

	[Fact]
	public void CriticalPointStartsTheBurst()
	{
		var scene = Enter(out _);
		Player.Pinch(320, 480, 100, 400);
		Aim(scene.photoSession, 0f, 120f);
		Assert.NotNull(scene.imgCritical.NearestInfo);
		Shoot();
		Assert.Equal("white", scene.imgGauge.spriteName);
		Assert.True(Player.WaitFor(() => State(scene) == "DkdkMode"));
		Assert.True(scene.burst.gameObject.activeSelf);
		Assert.Equal("00 / 08", scene.lblMemory.text);
		for (int i = 0; i < 3; i++) {
			Shoot();
		}
		Assert.Equal("03 / 08", scene.lblMemory.text);
		Assert.True(Player.WaitFor(() => State(scene) == "DkdkLevelUp"));
		Assert.True(Player.WaitFor(() => State(scene) == "Ready"));
		Assert.Equal("02", scene.lblLevel.text);
		Assert.Equal(ModelPhotoSessionScene.SPRITE_GAUGE_NORMAL, scene.imgGauge.spriteName);
	}

	[Fact]
	public void ShotWithFullMemoryIsRefused()
	{
		var scene = Enter(out PlayerState player);
		for (int i = 0; i < 8; i++) {
			Shoot();
		}
		Assert.Equal("08 / 08", scene.lblMemory.text);
		Shoot();
		Assert.Equal("ShowMemoryOver", State(scene));
		Assert.Equal("08 / 08", scene.lblMemory.text);
		Assert.NotNull(Player.Find("SingleMessageWindow(Clone)/title"));
		Assert.Equal("メモリ不足", Player.Find("SingleMessageWindow(Clone)/title").GetComponent<UILabel>().text);
		Assert.True(Player.Tap("SingleMessageWindow(Clone)"));
		Assert.True(Player.WaitFor(() => State(scene) == "Ready"));
		End(scene);
		lock (GameServerHost.State) {
			Assert.Equal(8, player.Photos.Count);
		}
	}

	/// <summary>The code lowers the gauge only on a displeasing point while the mood is down; a shot off every point then
	/// keeps it (a negative gain without a target becomes 0), and a fall below the band's floor is the bad end.</summary>
	[Fact]
	public void DispleasingPointLowersTheGaugeAndAFallBelowItsFloorIsTheBadEnd()
	{
		var scene = Enter(out _);
		var ps = scene.photoSession;
		Player.Pinch(320, 480, 100, 400);
		Aim(ps, 60f, 40f);
		Shoot();
		Assert.Equal("011%", scene.lblPercent.text);
		Aim(ps, 300f, -300f);
		Shoot();
		Assert.Equal("011%", scene.lblPercent.text);
		Aim(ps, 60f, 40f);
		Shoot();
		Assert.Equal("005%", scene.lblPercent.text);
		Shoot();
		Assert.Equal("BadEnd", State(scene));
		Assert.Equal("000%", scene.lblPercent.text);
		Assert.True(Player.WaitFor(() => State(scene) == "ShowBadEndMessage"));
		Assert.True(Player.WaitFor(() => !scene.gameObject.activeSelf));
	}
}
