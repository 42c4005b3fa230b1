/*
 * Builds the game's world in code and drives it from text. Load must run first: it creates the
 * player, the car, pickup, bullet and terrain prefabs and the live tiles, wires them into a new
 * GameController and stores it in gameController, which Command and Status both read. Command
 * turns one line into input state plus fixed frames, and Status reads back time, state, score,
 * player, speed, music, instructions, traffic and pickups.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Does the host's part: builds in code what the scene holds, runs typed commands as frames of
/// 1/60 s and tells what the screen shows.
/// </summary>
public static class Scene
{
	/// <summary>
	/// Each frame advances game time by this fixed step, so 60 frames make one second.
	/// </summary>
	public const float Step = 1 / 60f;
	/// <summary>
	/// Null until Load runs; each Load replaces it.
	/// </summary>
	public static GameController gameController;

	/// <summary>
	/// Loads a fresh scene holding what the scripts find, tag or reference; art and sound are blank.
	/// </summary>
	public static GameController Load()
	{
		Engine.Load();
		GameObject controller = Make("GameController");
		gameController = controller.AddComponent<GameController>();
		controller.AddComponent<AudioSource>();
		// Status finds this object by the name Music, so the name must stay; it is playing when
		// loaded.
		Make("Music").AddComponent<AudioSource>().Play();

		GameObject player = Make("Player", "Player");
		player.transform.position = new Vector3(0, 0, 10);
		PlayerControl control = player.AddComponent<PlayerControl>();
		player.AddComponent<Rigidbody>().mass = 150;
		// The 1×2×1 box sits on the player's position, covering y 0 to 2 above it.
		Box(player, new Vector3(1, 2, 1));
		player.AddComponent<AudioSource>();
		// Tests look these children up by name; Fire1 starts inactive.
		Make("Main Camera", parent: player).transform.localPosition = new Vector3(0, 3, -6);
		Make("Archu", parent: player).AddComponent<Animation>();
		Make("Fire1", parent: player).active = false;

		GameObject bullet = Make("Bullet", prefab: true);
		Bullet shot = bullet.AddComponent<Bullet>();
		Rigidbody bulletBody = bullet.AddComponent<Rigidbody>();
		bulletBody.mass = 0.5f;
		bulletBody.useGravity = false;
		Box(bullet, new Vector3(0.5f, 0.5f, 0.5f), true);
		GameObject explosion = Make("Explosion", prefab: true);
		explosion.AddComponent<Explosion>().timeToLive = 1;
		shot.explosionPrefab = explosion.transform;
		shot.explosionPrefab2 = Make("Explosion2", prefab: true).transform;
		shot.explosionSound = new AudioClip { name = "explosion" };
		control.gameController = gameController;
		control.bullet = bullet.transform;
		control.bulletAudio = new AudioClip { name = "bullet" };
		control.jumpAudio = new AudioClip { name = "jump" };

		GameController g = gameController;
		g.player = player.transform;
		// Range 1..6 gives prefabs Car1 to Car6, each tagged obstacle with a 2×2×4 box.
		g.otherCars = Enumerable.Range(1, 6).Select(i => {
			GameObject car = Make("Car" + i, "obstacle", prefab: true);
			car.AddComponent<OtherCarControl>();
			Box(car, new Vector3(2, 2, 4));
			return car.transform;
		}).ToArray();
		g.items = new[] { Pickup("Untagged") };
		g.speedUp = Pickup("speedUp");
		g.speedUpSound = new AudioClip { name = "speedUp" };
		// One template tile serves as both prefabs; the live tiles at z 0 and 400 together cover z
		// 0 to 800.
		g.terrain1Prefab = g.terrain2Prefab = Tile(0, true);
		g.terrain1 = Tile(0, false);
		g.terrain2 = Tile(400, false);
		GameObject score = Make("Score");
		score.AddComponent<GUIText>().text = "SCORE: 0";
		score.AddComponent<AudioSource>();
		g.scoreGUI = score.transform;
		g.instructions = Make("Instructions").transform;
		GameObject endCamera = Make("End Camera");
		endCamera.AddComponent<AudioSource>();
		endCamera.active = false;
		g.endCamera = endCamera.transform;
		// Every public GUIStyle field gets a fresh style named after it; the next line relies on
		// customScoreLabel being one of them.
		foreach (var field in typeof(GameController).GetFields().Where(f => f.FieldType == typeof(GUIStyle)))
			field.SetValue(g, new GUIStyle { name = field.Name });
		g.customScoreLabel.fontSize = 60;
		return g;
	}

	static GameObject Make(string name, string tag = "Untagged", GameObject parent = null, bool prefab = false)
	{
		// With no parent, parent?.transform yields null, leaving the object at the root.
		GameObject made = new GameObject(name) { tag = tag, prefab = prefab };
		made.transform.parent = parent?.transform;
		return made;
	}

	/// <summary>
	/// A box standing on its object's position.
	/// </summary>
	static void Box(GameObject on, Vector3 size, bool trigger = false)
	{
		Collider box = on.AddComponent<Collider>();
		box.size = size;
		// Lifting the center by half the height puts the box's bottom on the position: size y 2
		// gives center y 1 and a span of 0 to 2.
		box.center = new Vector3(0, size.y / 2, 0);
		box.isTrigger = trigger;
	}

	static Transform Pickup(string tag)
	{
		// Every pickup is named Pickup; only the tag tells ordinary items (Untagged) from the
		// speed-up (speedUp).
		GameObject pickup = Make("Pickup", tag, prefab: true);
		pickup.AddComponent<Pickup>();
		pickup.AddComponent<RotateStar>();
		Box(pickup, new Vector3(1, 1, 1), true);
		return pickup.transform;
	}

	/// <summary>
	/// A road tile: ground 20 wide and deep with its top at y 0, running 400 along z, walled at x ±7.
	/// </summary>
	static Transform Tile(float z, bool prefab)
	{
		GameObject tile = Make("Terrain", "ground", prefab: prefab);
		tile.transform.position = new Vector3(0, 0, z);
		Collider ground = tile.AddComponent<Collider>();
		// Center y -10 with height 20 spans y -20 to 0; center z 200 with length 400 spans the
		// tile's z to z+400, so the tile at 400 covers 400 to 800.
		ground.center = new Vector3(0, -10, 200);
		ground.size = new Vector3(20, 20, 400);
		foreach (float x in new[] { -7f, 7f }) {
			Collider wall = Make("Wall", "wall", tile).AddComponent<Collider>();
			wall.transform.localPosition = new Vector3(x, 0, 0);
			wall.center = new Vector3(0, 2, 200);
			wall.size = new Vector3(0.5f, 4, 400);
		}
		return tile.transform;
	}

	/// <summary>
	/// Runs one command: N frames holding keys, a click, a touch, or a new tilt.
	/// </summary>
	public static void Command(string line)
	{
		// The line must hold at least one word; Program skips blank and # lines before calling.
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		switch (words[0]) {
		case "click":
			GUI.click = new Vector2(Number(words[1]), Number(words[2]));
			Engine.Frame(Step);
			break;
		case "touch":
			Input.touches = new[] { new Touch { phase = TouchPhase.Began, position = new Vector2(Number(words[1]), Number(words[2])) } };
			Engine.Frame(Step);
			break;
		case "tilt":
			// Tilt runs no frame, and Command never resets it, so the value holds for later
			// frames.
			Input.acceleration.x = Number(words[1]);
			break;
		default:
			// Otherwise the first word is a frame count and the rest are keys held on every frame,
			// so "17 d" holds d for 17 frames; space also goes into keysDown, and keys are cleared
			// after the frames so they never carry into the next command.
			Input.keys.UnionWith(words.Skip(1));
			if (Input.keys.Contains("space"))
				Input.keysDown.Add("space");
			for (int i = int.Parse(words[0]); i > 0; i--)
				Engine.Frame(Step);
			Input.keys.Clear();
			break;
		}
	}

	static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);
	/// <summary>
	/// Up to two decimals; the third section formats values that are or round to zero, so -0.004
	/// prints 0, not -0, and 2.456 prints 2.46.
	/// </summary>
	static string Text(float f) => f.ToString("0.##;-0.##;0", CultureInfo.InvariantCulture);

	/// <summary>
	/// Requires Load; each car in traffic is listed as (x,z).
	/// </summary>
	public static string Status()
	{
		GameController g = gameController;
		Vector3 p = g.player.position;
		return $"t={Text(Time.time)} state={g.gameState} {g.scoreGUI.guiText.text} player=({Text(p.x)},{Text(p.y)},{Text(p.z)})"
			+ $" speed={Text(((PlayerControl)g.player.GetComponent(typeof(PlayerControl))).moveSpeed)}"
			+ $" music={(((AudioSource)GameObject.Find("Music").GetComponent(typeof(AudioSource))).isPlaying ? "on" : "off")}"
			+ $" instructions={(g.instructions.active ? "on" : "off")}"
			+ $" cars={string.Join(" ", g.traffic.Cast<Transform>().Select(c => $"({Text(c.position.x)},{Text(c.position.z)})"))}"
			+ $" pickups={g.pickups.Count}";
	}
}
