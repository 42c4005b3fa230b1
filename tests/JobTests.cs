/*
 * Each test drives the game only through Scene.Command lines and checks positions, game state,
 * score text, the prefs file and GUI draws. The constructor deletes the prefs file, loads a fresh
 * scene into game and runs one frame, so the title has drawn before any test. Play, RunUntil and
 * SteerTo turn intent into frames, and RunUntilGone and FirstCar wait on traffic and pickups.
 * Frame counts assume Scene.Step, so 60 frames are one second.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// One test per job, each from a fresh scene and no saved prefs, driven by keys, clicks and touches.
/// The engine's state is global, so these run one at a time.
/// </summary>
public class JobTests
{
	GameController game;
	Transform Player => game.player;
	PlayerControl Control => (PlayerControl)Player.GetComponent(typeof(PlayerControl));
	AudioSource Music => (AudioSource)GameObject.Find("Music").GetComponent(typeof(AudioSource));
	string Score => game.scoreGUI.guiText.text;

	public JobTests()
	{
		// Starting with no prefs file keeps a saved high score, mute or ad flag from leaking
		// between tests.
		File.Delete("PlayerPrefs.txt");
		game = Scene.Load();
		Play("1");
	}

	static void Play(params string[] commands)
	{
		foreach (string command in commands)
			Scene.Command(command);
	}

	static bool Drawn(string start) => GUI.drawn.Any(d => d.StartsWith(start));

	static void RunUntil(Func<bool> done, int frames = 3000)
	{
		// done is checked before each frame, so a condition already true runs none; needing more
		// than frames single frames fails the test.
		for (int i = 0; !done(); i++) {
			Assert.True(i < frames, "timed out");
			Play("1");
		}
	}

	/// <summary>
	/// Steers with a or d, a third of a unit a frame.
	/// </summary>
	void SteerTo(float x)
	{
		// Three frames per unit, rounded: from x 0 to 3 gives 9 frames of d, from 0 to -1 gives 3
		// of a; a zero count runs no frame.
		int frames = (int)Math.Round((x - Player.position.x) * 3);
		Play(Math.Abs(frames) + (frames < 0 ? " a" : " d"));
	}

	/// <summary>
	/// Play, then the lane right of all traffic.
	/// </summary>
	void StartInSafeLane() => Play("click 600 500", "17 d");

	/// <summary>
	/// Steers past 6 to the right and waits for the game-over screen.
	/// </summary>
	void EndRun()
	{
		// 30 frames of d is 10 units right.
		Play("30 d");
		RunUntil(() => game.gameState == "gameover");
	}

	/// <summary>
	/// Runs until the thing is removed; returns the score and speed of the frame before.
	/// </summary>
	(string score, float speed) RunUntilGone(Transform thing)
	{
		(string, float) before = default;
		// before refreshes while the thing exists, so it holds the values of the last check before
		// removal; a destroyed transform converts to false.
		RunUntil(() => {
			if (thing)
				before = (Score, Control.moveSpeed);
			return !thing;
		});
		return before;
	}

	Transform FirstCar()
	{
		// Waits for any traffic and takes its first entry.
		RunUntil(() => game.traffic.Count > 0);
		return (Transform)game.traffic[0];
	}

	/// <summary>
	/// The click at 600,500 replaces the old live tile with new ones at z 0 and 400 and keeps the
	/// player's x; instructions are still on 180 frames from the click frame and off two frames
	/// later.
	/// </summary>
	[Fact]
	public void PlayStartsAFreshRunFromTheTitle()
	{
		Assert.True(Drawn("Box customTitle ") && Drawn("Button customPlayButton"));
		Transform oldTile = game.terrain1;
		Vector3 start = Player.position;
		Play("click 600 500", "1");
		Assert.False(oldTile);
		Assert.Equal(new[] { 0f, 400f }, new[] { game.terrain1.position.z, game.terrain2.position.z });
		Assert.Equal(("play", "SCORE: 0", true), (game.gameState, Score, game.instructions.active));
		Assert.Equal(start.x, Player.position.x);
		Play("178");
		Assert.True(game.instructions.active);
		Play("2");
		Assert.False(game.instructions.active);
	}

	/// <summary>
	/// 900,580 toggles music and writes mute to the prefs file; after a reload with the file kept,
	/// music starts off, and the same click turns it back on.
	/// </summary>
	[Fact]
	public void MusicButtonTogglesAndTheSavedMuteHoldsOnTheNextStart()
	{
		Play("click 900 580");
		Assert.False(Music.isPlaying);
		Assert.Contains("mute=1", File.ReadAllText("PlayerPrefs.txt"));
		Scene.Load();
		Play("1");
		Assert.False(Music.isPlaying);
		Play("click 900 580");
		Assert.True(Music.isPlaying);
		Assert.Contains("mute=0", File.ReadAllText("PlayerPrefs.txt"));
	}

	/// <summary>
	/// Nine frames of d reach x 3 with the camera at 2.4; a -0.03 tilt leaves x unchanged for nine
	/// frames, while 0.3 drifts right until the end timer starts, with x between 6 and 6.3.
	/// </summary>
	[Fact]
	public void SteeringMovesThePlayerTheCameraFollowsAndStrayingEndsTheRun()
	{
		Play("click 600 500", "9 d", "1");
		Assert.Equal(3, Player.position.x, 2);
		Assert.Equal(2.4f, Player.Find("Main Camera").position.x, 2);
		Play("tilt -0.03", "9");
		Assert.Equal(3, Player.position.x, 2);
		Play("tilt 0.3");
		RunUntil(() => game.endGameTimer != -1, 60);
		Assert.InRange(Player.position.x, 6, 6.3f);
	}

	/// <summary>
	/// 60 frames are one second, so a 50-unit gain means a starting speed of 50 a second, with
	/// engine pitch 1.
	/// </summary>
	[Fact]
	public void RunsAtMoveSpeedWithEnginePitchFollowingIt()
	{
		Play("click 600 500");
		float z = Player.position.z;
		Play("60");
		Assert.Equal(z + 50, Player.position.z, 1);
		Assert.Equal(1, ((AudioSource)Player.GetComponent(typeof(AudioSource))).pitch);
	}

	/// <summary>
	/// The first car appears 199 to 200 ahead between x -4 and 3.9, is one of Car1 to Car4 and
	/// moves forward; it leaves traffic once more than 20 behind, scoring 10, and is destroyed a
	/// frame later.
	/// </summary>
	[Fact]
	public void TrafficSpawnsAheadAndScoresWhenPassed()
	{
		StartInSafeLane();
		Transform car = FirstCar();
		Assert.InRange(car.position.z - Player.position.z, 199, 200);
		Assert.InRange(car.position.x, -4, 3.9f);
		Assert.Matches("Car[1-4]", car.gameObject.name);
		Assert.InRange(((OtherCarControl)car.GetComponent(typeof(OtherCarControl))).speed, 3.5f, 5);
		float z = car.position.z;
		Play("10");
		Assert.True(car.position.z > z);
		RunUntil(() => !game.traffic.Contains(car));
		Assert.True(car.position.z < Player.position.z - 20);
		Assert.Equal("SCORE: 10", Score);
		Play("1");
		Assert.False(car);
	}

	/// <summary>
	/// After the crash frame the state stays play for 179 frames and turns gameover on the next; by
	/// then traffic is empty, the player is back at x 0, z 10, and HighScore 0 is saved.
	/// </summary>
	[Fact]
	public void CrashingIntoACarEndsTheRunAndKeepsTheHighScore()
	{
		Play("click 600 500");
		SteerTo(FirstCar().position.x);
		RunUntil(() => game.endGameTimer != -1);
		Assert.True(game.endCamera.active);
		Assert.False(Player.Find("Main Camera").active);
		Assert.Equal("Death", Player.Find("Archu").animation.clip);
		Play("179");
		Assert.Equal("play", game.gameState);
		Play("1");
		Assert.Equal("gameover", game.gameState);
		Assert.Contains("HighScore=0", File.ReadAllText("PlayerPrefs.txt"));
		Assert.Empty(game.traffic);
		Assert.Equal((0f, 10f), (Player.position.x, Player.position.z));
	}

	/// <summary>
	/// A touch at 480,600 leaves the player on the ground, one at 480,300 lifts it and counts one
	/// air jump; landing within 90 frames resets the count and plays Run.
	/// </summary>
	[Fact]
	public void JumpsRiseAndLandingResetsThem()
	{
		Play("click 600 500", "touch 480 600", "1");
		Assert.Equal(0, Player.position.y, 1);
		Play("touch 480 300");
		Assert.True(Player.position.y > 1);
		Assert.Equal(1, Control.airJumps);
		RunUntil(() => Control.airJumps == 0, 90);
		Assert.Equal("Run", Player.Find("Archu").animation.clip);
		Assert.Equal(0, Player.position.y, 1);
	}

	/// <summary>
	/// Two jumps use up the air count; a third space leaves airJumps at 2 and lifts under half a
	/// unit in its frame.
	/// </summary>
	[Fact]
	public void AtMostTwoJumpsInTheAir()
	{
		Play("click 600 500", "1 space", "1", "1 space", "1");
		float y = Player.position.y;
		Play("1 space");
		Assert.Equal(2, Control.airJumps);
		Assert.True(Player.position.y < y + 0.5f);
	}

	/// <summary>
	/// Jumping in the car's lane puts a bullet ahead 45 frames later; it is removed with the car,
	/// adding 10, and Explosion is gone 60 frames later, Explosion2 after 120 more.
	/// </summary>
	[Fact]
	public void AShotFiredAfterAJumpDestroysACar()
	{
		Play("click 600 500");
		Transform car = FirstCar();
		SteerTo(car.position.x);
		Play("1 space", "45");
		GameObject bullet = GameObject.Find("Bullet");
		Assert.True(bullet);
		Assert.True(bullet.transform.position.z > Player.position.z);
		RunUntil(() => !car, 120);
		Assert.Equal("SCORE: 10", Score);
		Assert.False(bullet);
		Assert.True(GameObject.Find("Explosion") && GameObject.Find("Explosion2"));
		Play("60");
		Assert.False(GameObject.Find("Explosion"));
		Play("120");
		Assert.False(GameObject.Find("Explosion2"));
	}

	/// <summary>
	/// The first level step lifts baseSpeed from 50 to 52.5 and lines up five pickups while
	/// moveSpeed catches up within 30 frames; later steps add a speed-up and Car5 or Car6, and
	/// above 56 six new cars spawn 49 to 52 units of player travel apart.
	/// </summary>
	[Fact]
	public void LevelStepsSpeedUpLinePickupsAddABonusAndMoreCarsDownToA1sGap()
	{
		StartInSafeLane();
		RunUntil(() => Control.baseSpeed > 50);
		Assert.Equal(52.5f, Control.baseSpeed, 2);
		Assert.Equal(5, game.pickups.Count);
		Assert.True(Control.moveSpeed < Control.baseSpeed);
		Play("30");
		Assert.True(Control.moveSpeed >= Control.baseSpeed);
		RunUntil(() => Control.baseSpeed > 53);
		Assert.Contains(game.pickups.Cast<Transform>(), p => p.CompareTag("speedUp"));
		RunUntil(() => game.traffic.Cast<Transform>().Any(c => c.gameObject.name == "Car5" || c.gameObject.name == "Car6"));
		RunUntil(() => Control.baseSpeed > 56);
		var seen = game.traffic.Cast<Transform>().ToList();
		var spawnedAt = new List<float>();
		RunUntil(() => {
			foreach (Transform car in game.traffic.Cast<Transform>().Except(seen).ToList()) {
				seen.Add(car);
				spawnedAt.Add(Player.position.z);
			}
			return spawnedAt.Count == 6;
		});
		for (int i = 1; i < 6; i++)
			Assert.InRange(spawnedAt[i] - spawnedAt[i - 1], 49, 52);
	}

	/// <summary>
	/// before[7..] strips "SCORE: ", so "SCORE: 20" gives 20 and the expected text becomes SCORE:
	/// 30. A speed-up multiplies moveSpeed by 1.5 and lights Fire1, and 60 frames later speed is
	/// 92.5 to 93.5 percent of that.
	/// </summary>
	[Fact]
	public void PickupsSpinScoreWhenTouchedAndASpeedUpBoosts()
	{
		StartInSafeLane();
		RunUntil(() => game.pickups.Count > 0);
		Transform pickup = game.pickups.Cast<Transform>().First(p => p.position.x > Player.position.x - 1);
		float angle = pickup.rotation.eulerAngles.y;
		Play("1");
		Assert.True(pickup.rotation.eulerAngles.y > angle);
		string before = RunUntilGone(pickup).score;
		Assert.Equal("SCORE: " + (int.Parse(before[7..]) + 10), Score);
		RunUntil(() => game.pickups.Cast<Transform>().Any(p => p.CompareTag("speedUp")));
		Transform bonus = game.pickups.Cast<Transform>().Last();
		RunUntil(() => bonus.position.z - Player.position.z < 30);
		SteerTo(bonus.position.x);
		float speed = RunUntilGone(bonus).speed;
		Assert.Equal(speed * 1.5f, Control.moveSpeed, 0);
		Assert.True(Player.Find("Fire1").active);
		speed = Control.moveSpeed;
		Play("60");
		Assert.InRange(Control.moveSpeed / speed, 0.925f, 0.935f);
	}

	/// <summary>
	/// The tile at z 0, which ends at 400, jumps to 800 once the player reaches 410 to 411;
	/// terrain2 stays at 400.
	/// </summary>
	[Fact]
	public void APassedTileMovesAhead()
	{
		StartInSafeLane();
		RunUntil(() => game.terrain1.position.z == 800, 600);
		Assert.InRange(Player.position.z, 410, 411);
		Assert.Equal(400, game.terrain2.position.z);
	}

	/// <summary>
	/// A click at 50,50 pauses time and sound and shows instructions; frames and space then neither
	/// move the player nor jump, and a second click restores all three.
	/// </summary>
	[Fact]
	public void PauseStopsTimeAndSoundAndAgainResumes()
	{
		Play("click 600 500", "180", "click 50 50");
		Assert.Equal((0f, true, true), (Time.timeScale, AudioListener.pause, game.instructions.active));
		float z = Player.position.z;
		Play("60", "1 space");
		Assert.Equal((z, 0), (Player.position.z, Control.airJumps));
		Play("click 50 50", "1");
		Assert.Equal((1f, false, false), (Time.timeScale, AudioListener.pause, game.instructions.active));
		Assert.True(Player.position.z > z);
	}

	/// <summary>
	/// On game over, the number of score labels drawing "0" alternates between 1 and 2 over 60
	/// frames. With showAds cleared first, 600,500 sets it, 600,380 starts a run, and 100,500
	/// returns to the title and sets it.
	/// </summary>
	[Fact]
	public void GameOverScreenBlinksTheScoreAndItsButtonsWork()
	{
		Play("click 600 500");
		EndRun();
		var labels = new HashSet<int>();
		for (int i = 0; i < 60; i++) {
			Play("1");
			labels.Add(GUI.drawn.Count(d => d.StartsWith("Label customScoreLabel") && d.EndsWith("\"0\"")));
		}
		Assert.Equal(new[] { 1, 2 }, labels.Order());
		PlayerPrefs.SetInt("showAds", 0);
		Play("click 600 500");
		Assert.Equal(1, PlayerPrefs.GetInt("showAds"));
		Play("click 600 380");
		Assert.Equal("play", game.gameState);
		EndRun();
		PlayerPrefs.SetInt("showAds", 0);
		Play("click 100 500");
		Assert.Equal(("title", 1), (game.gameState, PlayerPrefs.GetInt("showAds")));
	}

	/// <summary>
	/// Ending a run scoring 10 sets showAds; after a reload HighScore 10 and mute 1 remain but
	/// showAds reads 0 until 600,580 on the title sets it. A later run leaves HighScore at 10 and
	/// draws the label "10".
	/// </summary>
	[Fact]
	public void SettingsSurviveARestartAndALowerScoreKeepsTheHighScore()
	{
		Assert.Equal(1, PlayerPrefs.GetInt("cacheAds"));
		Play("click 900 580");
		StartInSafeLane();
		RunUntil(() => Score == "SCORE: 10");
		Play("3 d");
		RunUntil(() => game.gameState == "gameover");
		Assert.Equal(1, PlayerPrefs.GetInt("showAds"));
		game = Scene.Load();
		Play("1");
		Assert.Equal((10, 1, 0), (PlayerPrefs.GetInt("HighScore"), PlayerPrefs.GetInt("mute"), PlayerPrefs.GetInt("showAds")));
		Play("click 600 580");
		Assert.Equal(1, PlayerPrefs.GetInt("showAds"));
		Play("click 600 500");
		EndRun();
		Assert.Equal(10, PlayerPrefs.GetInt("HighScore"));
		Assert.True(Drawn("Label customScoreLabel (557,131,187,41) \"10\""));
	}
}
