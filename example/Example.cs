// The start: plays the Unity host's part for the scripts in src/Assets. It builds the "Title" and "Game" levels in
// code, as the engine's loader would from the scenes, plays frames from typed lines and prints what a screen shows.
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// Order matters twice: the index is the prefab's slot in the manager's list and sets the scene
/// column, x = -6 + 4 × index, so Patty sits at -6, Cheese at -2, Tomato at 2 and Lettuce at 6.
/// </summary>
public static class Example {
	public static readonly string[] kinds = { "Patty", "Cheese", "Tomato", "Lettuce" };

	/// <summary>
	/// Reads commands until input ends. In "set NAME VALUE" every word between the first and the
	/// last becomes the name, so "set joystick button 7 1" sets "joystick button 7" to 1. "run N"
	/// plays up to N frames, stops early on a quit, then prints the screen. Other lines are
	/// skipped.
	/// </summary>
	public static void Main() {
		// Keeps float.Parse and the printed numbers on a dot decimal point whatever the machine's
		// locale.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Start();
		string line;
		while ((line = System.Console.ReadLine()) != null) {
			string[] words = line.Split(' ');
			if (words[0] == "set")
				Input.Set(string.Join(" ", words, 1, words.Length - 2), float.Parse(words[words.Length - 1]));
			if (words[0] != "run")
				continue;
			for (int frame = 0; frame < int.Parse(words[1]) && !Application.quitRequested; frame++)
				Application.PlayFrame();
			if (Application.quitRequested) {
				System.Console.WriteLine("quit");
				return;
			}
			System.Console.Write(Screen());
		}
	}

	/// <summary>
	/// The level load happens only at the end of the frame played here. The new objects miss that
	/// frame's component snapshot, so their Awake and Start wait for the next frame.
	/// </summary>
	public static void Start() {
		Application.levels["Title"] = Title;
		Application.levels["Game"] = Game;
		Application.LoadLevel("Title");
		Application.PlayFrame();
	}

	public static string Screen() {
		// Camera.main must find the camera that Common adds, or this throws. Inactive objects are
		// left out, since the finder skips them.
		StringBuilder screen = new StringBuilder("level " + Application.loadedLevelName + (Camera.main.GetComponent<AudioSource>().mute ? ", music muted\n" : ", music on\n"));
		foreach (TextMesh text in Object.FindSceneObjectsOfType(typeof(TextMesh)))
			screen.AppendLine(text.name + ": " + text.text);
		foreach (Player player in Object.FindSceneObjectsOfType(typeof(Player)))
			screen.AppendFormat("{0} at {1} angle {2:0.00}, sticky alpha {3}, holds {4}\n", player.name, Format(player.transform.position), player.transform.localRotation.angle, player.stickyCube.renderer.material.color.a, string.Join(", ", player.ingredients));
		foreach (Ingredient ingredient in Object.FindSceneObjectsOfType(typeof(Ingredient)))
			screen.AppendLine(ingredient.name + " at " + Format(ingredient.transform.position) + (ingredient.ConnectedPlayer == null ? "" : " on " + ingredient.ConnectedPlayer.name));
		return screen.ToString();
	}

	static string Format(Vector3 position) {
		return string.Format("({0:0.00}, {1:0.00}, {2:0.00})", position.x, position.y, position.z);
	}

	static void Title() {
		Common();
		new GameObject("Title Screen").AddComponent<TitleScreen>().centerText = Text("Title", "Burgers! Click or press Start to play", 0, 0, true);
	}

	/// <summary>
	/// Both levels build these, so every level has the camera whose AudioSource holds the mute
	/// state that the screen and the tests read.
	/// </summary>
	static void Common() {
		new GameObject("Main Camera").AddComponent<Camera>().gameObject.AddComponent<AudioSource>();
		new GameObject("Configuration").AddComponent<PersistentConfiguration>();
	}

	// The Game level: an arena from -11 to 11 by -7 to 7 in the plane z = 0, the recipe preview behind it.
	static void Game() {
		Common();
		GameManager manager = new GameObject("Game Manager").AddComponent<GameManager>();
		Ingredient[] prefabs = new Ingredient[kinds.Length];
		for (int kind = 0; kind < kinds.Length; kind++) {
			// An inactive prefab at the origin, then two live copies in the rows y = 1 and y = 4.
			prefabs[kind] = AddIngredient(kinds[kind], 0, 0, false);
			AddIngredient(kinds[kind], -6 + 4 * kind, 1, true);
			AddIngredient(kinds[kind], -6 + 4 * kind, 4, true);
		}
		// Two loose upper buns at (-4, 2.5) and (4, 2.5); the inactive third is handed to the
		// manager below.
		AddIngredient("Upper Bun", -4, 2.5f, true).endPiece = true;
		AddIngredient("Upper Bun", 4, 2.5f, true).endPiece = true;
		Ingredient upperBun = AddIngredient("Upper Bun", 0, 0, false);
		upperBun.endPiece = true;
		GameObject lowerBun = new GameObject("Lower Bun");
		lowerBun.AddComponent<Player>();
		Box(lowerBun, 2, 0.5f);
		lowerBun.SetActive(false);
		SetField(manager, "timeScale", 1f);
		SetField(manager, "ingredients", prefabs);
		SetField(manager, "lowerBread", lowerBun);
		SetField(manager, "upperBread", upperBun);
		SetField(manager, "burgerPreviewPosition", new Vector3(0, 5, 5));
		SetField(manager, "minTime", 20);
		SetField(manager, "timePerIngredient", 5);
		SetField(manager, "ingredientsPositionRandomizer", 1f);
		// Only the timer shows from the start. The other texts are inactive, so Screen and the
		// tests skip them until they are switched on.
		manager.timer = Text("Timer", "", 0, 6, true);
		manager.wonText = Text("Winner", "", 0, -1, false);
		manager.scoringDescriptionText = Text("Scoring", "Score = recipe pieces held - extra pieces", 0, -2, false);
		manager.restartText = Text("Restart", "Press Start, Return or click to play again", 0, -3, false);
		AddPlayer(1, "Red", new Color(1, 0, 0), -5);
		AddPlayer(2, "Blue", new Color(0, 0, 1), 5);
		// Walls are 1 thick. The top wall spans y 6.5 to 7.5, so a piece 0.5 tall touches it once
		// its centre passes y 6.25, because the overlap test needs |7 - y| × 2 < 1 + 0.5.
		AddWall(0, 7, 24, 1);
		AddWall(0, -7, 24, 1);
		AddWall(-11, 0, 1, 14);
		AddWall(11, 0, 1, 14);
	}

	static void AddPlayer(int gamepad, string name, Color color, float x) {
		GameObject bun = Place("Player" + gamepad, x, -4);
		Box(bun, 2, 0.5f);
		bun.AddComponent<Rigidbody>();
		bun.AddComponent<Renderer>().material.color = color;
		Player player = bun.AddComponent<Player>();
		player.gamepadIndex = gamepad;
		player.playerName = name;
		// These names are what PlayClipAtPoint prints, as "play collect" and so on.
		player.collect = new AudioClip { name = "collect" };
		player.startStop = new AudioClip { name = "startStop" };
		player.burgerFinished = new AudioClip { name = "burgerFinished" };
		player.wonText = Text(name + " Score", "", 0, 2, false);
		player.wonText.transform.parent = bun.transform;
		// Place sets the local position before the parent is assigned, so (0, 0.5) stays an offset
		// from the bun: world (x, -3.5) while the bun is unturned.
		GameObject sticky = Place(name + " Sticky Part", 0, 0.5f);
		sticky.transform.parent = bun.transform;
		// A trigger, so overlaps with pieces send OnTriggerEnter and OnTriggerStay instead of
		// collisions.
		Box(sticky, 1.6f, 0.4f).isTrigger = true;
		sticky.AddComponent<Renderer>().material.color = color;
		sticky.AddComponent<BreadStickyPart>().player = player;
		player.stickyCube = sticky.transform;
	}

	// A prefab is an inactive ingredient; a scene ingredient is an active one.
	static Ingredient AddIngredient(string name, float x, float y, bool active) {
		GameObject piece = Place(name, x, y);
		Box(piece, 2, 0.5f);
		piece.AddComponent<Rigidbody>();
		piece.SetActive(active);
		return piece.AddComponent<Ingredient>();
	}

	static void AddWall(float x, float y, float width, float height) {
		GameObject wall = Place("Wall", x, y);
		Box(wall, width, height);
		wall.AddComponent<DestroyWall>();
	}

	static GameObject Place(string name, float x, float y) {
		GameObject placed = new GameObject(name);
		placed.transform.localPosition = new Vector3(x, y);
		return placed;
	}

	static BoxCollider Box(GameObject owner, float width, float height) {
		BoxCollider box = owner.AddComponent<BoxCollider>();
		// With depth 1, all objects at z = 0 meet in z. Anything at z = 5, like the preview, is
		// out of reach, because 5 × 2 = 10 is not under 1 + 1.
		box.size = new Vector3(width, height, 1);
		return box;
	}

	static TextMesh Text(string name, string text, float x, float y, bool active) {
		GameObject owner = Place(name, x, y);
		owner.SetActive(active);
		owner.AddComponent<Renderer>();
		TextMesh mesh = owner.AddComponent<TextMesh>();
		mesh.text = text;
		return mesh;
	}

	// Sets a private [SerializeField] field, as the engine's loader does.
	static void SetField(object target, string field, object value) {
		// A wrong field name makes GetField return null, and the SetValue call then throws a
		// NullReferenceException.
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}
}
