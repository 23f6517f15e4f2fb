// The scene components a level designer places, the language prompt of a French device, and the
// second class of the jobs that two classes do (ChooseLanguageEZGUI, Intersticiel).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SceneTests
{
	static Mesh Triangle()
	{
		// The mesh is one triangle with three vertices, zeroed normals and zeroed UVs.
		return new Mesh { vertices = new[] { Vector3.zero, Vector3.right, Vector3.up }, normals = new Vector3[3], uv = new Vector2[3], triangles = new[] { 0, 1, 2 } };
	}

	// Placed on the engine stand-in: the level's objects are built, then woken.
	static void Host(Action compose)
	{
		Play.Start();
		Engine.Build(compose);
	}

	[Fact]
	public void PlacedCubeRotatorTogglesFadeAwayFadesAndCameraGlowFlashesOnce()
	{
		// These locals are set inside the build callback and read once it returns.
		CubeRotator cube = null; FadeAway fade = null; GlowEffect glow = null;
		bool faded = false;
		Host(() =>
		{
			cube = Levels.Add<CubeRotator>(Levels.Obj("Cube"));
			GameObject fading = Levels.Obj("Fading");
			Levels.Add<MeshRenderer>(fading, r => r.material = new Material("Fading"));
			fade = Levels.Add<FadeAway>(fading, f => f.speed = 2);
			GameObject cameraObject = Levels.Obj("Camera");
			// The glow starts disabled, and the flash component on the same object drives it for 1
			// second up to an intensity of 2.
			glow = Levels.Add<GlowEffect>(cameraObject, g => g.enabled = false);
			Levels.Add<BlitzCameraGlow>(cameraObject, b => { b.duration = 1; b.maxGlowIntensity = 2; });
		});
		fade.onFadeAwayOver += () => faded = true;
		// The alpha is reset before any frame runs.
		fade.ResetMaterialAlpha();
		Play.Do("run 0.5");
		// Half a second into a 1-second flash the glow is at its peak of 2, checked to one
		// decimal.
		Assert.Equal(2, glow.glowIntensity, 1);
		Play.Do("run 0.6");
		float angle = cube.transform.localEulerAngles.z;
		// After 1.1 seconds the cube has turned between 16 and 17 degrees about z.
		Assert.InRange(angle, 16, 17);
		Assert.True(faded);
		Assert.Equal(0, fade.renderer.material.color.a);
		// Once the flash is over, the glow is disabled and the flash component has removed itself.
		Assert.False(glow.enabled);
		Assert.Null(glow.GetComponent<BlitzCameraGlow>());
		cube.togglePauseRotation();
		Play.Do("run 1");
		// A paused cube keeps its angle through a whole second.
		Assert.Equal(angle, cube.transform.localEulerAngles.z);
	}

	[Fact]
	public void PlacedMeshMergerMergesAndBackgroundFitsTheCamera()
	{
		MeshMerger merger = null; FitBackgroundPixToScreen background = null;
		Host(() =>
		{
			GameObject cameraObject = Levels.Obj("Main Camera");
			cameraObject.tag = "MainCamera";
			Levels.Add<Camera>(cameraObject, c => c.orthographicSize = 4);
			merger = Levels.Add<MeshMerger>(Levels.Obj("Merged"));
			for (int i = 0; i < 2; i++)
			{
				GameObject part = Levels.Obj("Part", merger.gameObject);
				// The second part sits 5 units further along z and at twice the scale.
				part.transform.localPosition = new Vector3(0, 0, 5 * i);
				part.transform.localScale = Vector3.one * (i + 1);
				Levels.Add<MeshFilter>(part, f => f.mesh = Triangle());
				Levels.Add<MeshRenderer>(part, r => r.material = new Material("Part"));
			}
			background = Levels.Add<FitBackgroundPixToScreen>(Levels.Obj("Background"));
		});
		Play.Do("run 0.1");
		// With an orthographic size of 4, the background's scale is (4 × 1.5 / 5, 1, 4 / 5), which
		// is (1.2, 1, 0.8).
		Assert.Equal(new Vector3(4 * 1.5f / 5, 1, 4 / 5f).ToString(), background.transform.localScale.ToString());
		merger.Merge();
		Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, merger.GetComponent<SkinnedMeshRenderer>().sharedMesh.triangles);
		Assert.Equal(6, merger.GetComponent<SkinnedMeshRenderer>().sharedMesh.vertexCount);
		// The second part's vertices come out scaled by 2 and moved to z = 5, so merging bakes
		// each part's transform into the shared mesh.
		Assert.Equal("(0.0, 0.0, 5.0) (2.0, 0.0, 5.0) (0.0, 2.0, 5.0)", string.Join(" ", merger.GetComponent<SkinnedMeshRenderer>().sharedMesh.vertices.Skip(3)));
		// The merged result is drawn by a skinned renderer, and the parts' own renderers are
		// turned off.
		Assert.All(merger.GetComponentsInChildren<MeshRenderer>(), r => Assert.False(r.enabled));
	}

	[Fact]
	public void PlacedLifeCycleButtonsLevelBoundObjectAndObstacleDoTheirJobs()
	{
		GameObject door = null, level1Only = null;
		StringWriter log = new StringWriter();
		Host(() =>
		{
			door = Levels.Obj("Door");
			Levels.Add<LifeCycleTest>(Levels.Obj("LifeCycle"), l => l.door = door);
			level1Only = Levels.Obj("Level1Only");
			// DontDestroyOnLoad keeps level loads from removing the object, so only its own
			// component can destroy it.
			UnityEngine.Object.DontDestroyOnLoad(level1Only);
			Levels.Add<DestroyGOWhenLevelLoaded>(level1Only, d => d.loadedLevel = 1);
			Levels.Add<SphereCollider>(Levels.Obj("Ball"));
			GameObject obstacle = Levels.Obj("Obstacle");
			Levels.Add<SphereCollider>(obstacle);
			Levels.Add<DetectBallObstacleCollision>(obstacle);
		});
		TextWriter console = Console.Out;
		// The console is captured to read the "COLLISION" line, then restored so later tests write
		// to the real console again.
		Console.SetOut(log);
		Play.Do("run 0.1");
		Console.SetOut(console);
		Assert.Contains("COLLISION", log.ToString());
		Play.Do("click Desactivate");
		Assert.False(door.active);
		Play.Do("click Activate");
		Assert.True(door.active);
		// Unity's bool conversion tells whether the object still exists, and the == null check
		// after the load uses the same rule.
		Assert.True(level1Only);
		// Choosing English loads the next level, and the object bound to level 1 destroys itself.
		Play.Do("click English", "run 0.1");
		Assert.True(level1Only == null);
	}

	[Fact]
	public void InTheRunNearObjectsFadeAnotherPlayersScoreIsLaidOutAndTheScoreTextGrows()
	{
		Play.ToRun();
		Play.Do("send GameManager BackButtonHasBeenHit", "run 0.5");
		AddFadeAwayScriptWhenNearCamera near = null;
		PositionOtherPlayerScore other = null;
		Engine.Build(() =>
		{
			near = Levels.Add<AddFadeAwayScriptWhenNearCamera>(Levels.Obj("Near"), a => { a.distance = 5; a.speedFadeAway = 0.1f; });
			// Placed 10 units ahead with a distance of 5, the object is still too far away to
			// start fading.
			near.transform.position = Camera.main.transform.position + new Vector3(0, 0, 10);
			GameObject score = Levels.Obj("OtherPlayerScore");
			Mesh quad = new Mesh { vertices = new Vector3[4] };
			other = Levels.Add<PositionOtherPlayerScore>(score, p =>
			{
				p.name = "Zoe";
				p.score = 1200;
				p.text = Levels.Add<TextMesh>(Levels.Obj("Text", score));
				p.fondNumber = Levels.Obj("Back", score).transform;
				p.K = Levels.Add<MeshFilter>(Levels.Obj("K", score), f => f.sharedMesh = quad).transform;
			});
		});
		GameObject nearObject = near.gameObject;
		Play.Do("run 0.1");
		Assert.Null(nearObject.GetComponent<FadeAway>());
		near.transform.position = Camera.main.transform.position + new Vector3(0, 0, 4);
		Play.Do("run 0.1");
		// At 4 units it gets a fading component whose speed is 0.1 times the current run speed,
		// and the watching component removes itself.
		Assert.Equal(0.1f * SpeedManager.manager.Speed, nearObject.GetComponent<FadeAway>().speed, 3);
		Assert.Null(nearObject.GetComponent<AddFadeAwayScriptWhenNearCamera>());
		Assert.Equal("Zoe 1200", other.text.text);
		// The back and K are sized and placed at 0.55 × 8 = 4.4, where 8 matches the character
		// count of "Zoe 1200".
		Assert.Equal(0.55f * 8, other.fondNumber.localScale.x, 3);
		Assert.Equal(0.55f * 8, other.K.localPosition.x, 3);
		Assert.Equal(new Vector2(0, 1).ToString(), other.K.GetComponent<MeshFilter>().sharedMesh.uv[0].ToString());
		// The ScoreCoef text grows for its duration.
		GameManager.manager.SendMessage("HitXtraTime", 50f);
		Play.Do("run 0.5");
		// Half a second after the hit, the ScoreCoef text's x scale is about 1 + √0.47 ≈ 1.69,
		// checked to one decimal.
		Assert.Equal(1 + Mathf.Sqrt(0.47f), GameObject.Find("ScoreCoef(Clone)").transform.localScale.x, 1);
	}

	[Fact]
	public void InTheMenuValuesSlideSizesReadMessagesStackTheBallTurnsAndArrowsScroll()
	{
		Play.ToMenu();
		// An input of 0.5 gives 5/9, while 2 gives 1.
		Assert.Equal(5f / 9, SlidingValues.manager.getSlideValue(0.5f), 3);
		Assert.Equal(1, SlidingValues.manager.getSlideValue(2));
		Assert.Equal(new Vector2(200, 60).ToString(), SizesManager.manager.Size(SizesManager.TYPE.logoGarlezo).ToString());
		Transform ball = GameObject.Find("BallForGUI(Clone)").transform;
		Vector3 forward = ball.forward;
		GarlezoManager.manager.TemporaryMessage("one", 1);
		Play.Do("run 0.1");
		GarlezoManager.manager.TemporaryMessage("two", 1);
		Play.Do("run 0.1");
		TemporaryMessage[] messages = UnityEngine.Object.FindObjectsOfType(typeof(TemporaryMessage)) as TemporaryMessage[];
		// A second message shown while the first is still up is placed 20 higher.
		Assert.Equal(new[] { "one 0", "two 20" }, messages.Select(m => m.text + " " + m.transform.position.y));
		// The menu's ball turns half a radian a second about its y axis.
		Assert.Equal(Math.Cos(0.1), Vector3.Dot(forward, ball.forward), 3);
		Play.Do("tap MoreGamesButton");
		Assert.Equal(-50, GameObject.Find("LeftArrow").transform.localPosition.x);
		Assert.Equal(250, GameObject.Find("RightArrow").transform.localPosition.x);
		Play.Do("tap RightArrow", "tap RightArrow");
		// Each tap moves the list by 0.5, and two right taps reach 1.
		Assert.Equal(1, Play.Field<UIScrollList>(GameObject.Find("Menu").GetComponent<Menu>(), "listMoreGames").ScrollPosition);
		Play.Do("tap LeftArrow");
		Assert.Equal(0.5f, Play.Field<UIScrollList>(GameObject.Find("Menu").GetComponent<Menu>(), "listMoreGames").ScrollPosition);
	}

	[Fact]
	public void FrenchDeviceIsAskedInFrench()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		// The culture is swapped only for this test and restored in finally, so the tests that
		// follow see the original culture.
		CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
		try
		{
			Play.Start();
			Play.Do("run 0.1");
			Assert.Contains("draw label \"Choisissez votre langue\"", Play.Screen);
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void EZGUILanguageChooserSetsTheLanguageAndGoesOn()
	{
		Play.Start();
		SpriteText label = null;
		Engine.Build(() =>
		{
			GameObject wait = Levels.Prefab("Wait", go => Levels.Add<SpriteText>(go));
			GameObject chooser = Levels.Obj("Chooser");
			Levels.Obj("Flags", chooser);
			Levels.Add<ChooseLanguageEZGUI>(chooser, c => c.openingGameWaitPrefab = wait);
		});
		// Selecting French sets the language, shows the waiting prefab's text in French, removes
		// the Flags child and loads level 1, all at once.
		Play.Do("send Chooser FrenchSelected");
		label = GameObject.Find("Wait(Clone)").GetComponent<SpriteText>();
		Assert.Equal(LANG.LANGUAGE.FR, LANG.manager.lang);
		Assert.Equal("Ouverture du jeu... Veuillez patienter", label.Text);
		Assert.Null(GameObject.Find("Flags"));
		Assert.Equal(1, Application.loadedLevel);
		Play.Do("run 0.2");
		// The label still exists 0.2 seconds after the level load.
		Assert.True(label);
	}

	[Fact]
	public void IntersticielShowsTheSplashAdAndOpensItsLink()
	{
		// Hosted in the menu, where nothing else loads the next level.
		Play.ToMenu();
		Engine.Build(() => Levels.Add<Intersticiel>(Levels.Obj("Intersticiel"), i =>
		{
			// The arrow prefab is empty, which is enough for the test to find its clone.
			i.turningArrowPrefab = Levels.Prefab("TurningArrow", go => { });
			i.placeID = AdManager.PLACEID.SplashScreen;
			i.defaultDisplayTime = 3;
			i.defaultMaxScale = 1;
		}));
		Play.Do("run 0.2");
		Assert.NotNull(GameObject.Find("TurningArrow(Clone)"));
		// The ad is a full-screen button with an empty label covering all 480 by 320.
		Assert.Contains("draw button \"\" (0, 0, 480, 320)", Play.Screen);
		Play.Do("click 10 10");
		// The single click opens the splash link exactly once.
		Assert.Equal(Play.Server.Url + "/ads/click-splash.html", Application.openedURLs.Single());
		Play.Do("run 2");
		// 2.2 seconds after creation the Tunnel level is loaded.
		Assert.Equal("Tunnel", Application.loadedLevelName);
	}
}
