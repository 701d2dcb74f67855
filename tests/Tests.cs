using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Plays the example's own levels through the stand-in, with input set by name: one test a job, then the rules.
public class GameTests {
	StringWriter played = new StringWriter();

	public GameTests() {
		System.Console.SetOut(played);
		Example.Start();
		Application.PlayFrame();
	}

	static void Run(int frames) {
		for (int frame = 0; frame < frames; frame++)
			Application.PlayFrame();
	}

	/// <summary>
	/// For example, in Press("m", 1) the first frame sees 1 against a last frame of 0, which counts
	/// as a key down. The extra frame at 0 gives the up edge and leaves the next press free to
	/// count as down again.
	/// </summary>
	static void Press(string name, int frames) {
		Input.Set(name, 1);
		Run(frames);
		Input.Set(name, 0);
		Run(1);
	}

	static T[] All<T>() {
		return Object.FindSceneObjectsOfType(typeof(T)).Cast<T>().ToArray();
	}

	/// <summary>
	/// Gives null when no active text has the name, and throws if two do.
	/// </summary>
	static string Shown(string name) {
		return All<TextMesh>().Where(text => text.name == name).Select(text => text.text).SingleOrDefault();
	}

	static bool Muted() {
		return Camera.main.GetComponent<AudioSource>().mute;
	}

	/// <summary>
	/// The click is seen in the first frame and the level loads as that frame ends. The released
	/// frame then wakes the Game scripts, and the preview is read bottom to top.
	/// </summary>
	static string[] StartRound() {
		Press("mouse 0", 1);
		return All<Ingredient>().Where(piece => piece.transform.position.z == 5).OrderBy(piece => piece.transform.position.y).Select(piece => piece.name).ToArray();
	}

	static Ingredient Loose(string name) {
		return All<Ingredient>().First(piece => piece.ConnectedPlayer == null && piece.name == name);
	}

	/// <summary>
	/// Drops the first loose piece with that name onto the sticky part, then holds A for two
	/// frames.
	/// </summary>
	static void Pick(Player player, string name) {
		Loose(name).transform.position = player.stickyCube.position;
		Press("Player" + player.gamepadIndex + "A", 2);
	}

	int Played(string clip) {
		return played.ToString().Split('\n').Count(line => line == "play " + clip);
	}

	[Fact]
	public void TitleStartsTheGameByClickAndEscapeQuits() {
		Press("mouse 0", 1);
		Assert.Equal("Game", Application.loadedLevelName);
		Example.Start();
		Press("escape", 1);
		Assert.True(Application.quitRequested);
	}

	[Fact]
	public void MSwitchesTheMusicAndTheSettingOutlivesALevelLoad() {
		bool muted = Muted();
		Press("m", 1);
		Assert.Equal(!muted, Muted());
		StartRound();
		Assert.Equal(!muted, Muted());
		Assert.Single(All<PersistentConfiguration>());
		Press("m", 1);
		Assert.Equal(muted, Muted());
	}

	[Fact]
	public void RoundSetUpShowsARecipeOfFourPiecesAndTheUpperBunAndStartsTheClock() {
		string[] recipe = StartRound();
		Assert.Equal(5, recipe.Length);
		Assert.Subset(Example.kinds.ToHashSet(), recipe.Take(4).ToHashSet());
		Assert.Equal("Upper Bun", recipe[4]);
		Assert.Equal(new Vector3(0, 5, 5), All<BoxCollider>().Single(box => box.name == "Lower Bun(Clone)").transform.position);
		Ingredient[] loose = All<Ingredient>().Where(piece => piece.ConnectedPlayer == null).ToArray();
		Assert.Equal(15, loose.Length);
		Assert.DoesNotContain(loose, piece => piece.transform.position.Equals(Vector3.zero));
		Assert.Equal("45", Shown("Timer"));
	}

	[Fact]
	public void ClockCountsRealSecondsAndAtZeroClearsThePlaneAndCallsATie() {
		StartRound();
		// At half speed, 50 frames are 1 s of real time but 0.5 s of game time, and the clock is
		// still expected to drop from 45 to 44.
		Time.timeScale = 0.5f;
		Run(50);
		Assert.Equal("44", Shown("Timer"));
		Time.timeScale = 1;
		// 2200 more frames are 44 s of real time, which brings the clock to 0.
		Run(2200);
		Assert.Equal("0", Shown("Timer"));
		Assert.Equal("Tie!", Shown("Winner"));
		Assert.NotNull(Shown("Scoring"));
		Assert.NotNull(Shown("Restart"));
		Assert.Equal(0, Time.timeScale);
		Assert.All(All<Ingredient>(), piece => Assert.Equal(5, piece.transform.position.z));
	}

	[Fact]
	public void AxesFlyThePlayerBySpeedOrForceAndTheTriggerTurnsIt() {
		StartRound();
		Player red = All<Player>()[0];
		Input.Set("Player1H1", 1);
		Input.Set("Player1V1", -0.5f);
		Input.Set("Player1Trigger", 1);
		// Ten frames are 0.2 s. The player is expected to move from x -5 to -3 and from y -4 to
		// -5, which is 10 units a second per unit of axis on both axes.
		Run(10);
		Input.Set("Player1V1", 0);
		Input.Set("Player1Trigger", 0);
		Assert.Equal(-3, red.transform.position.x, 3);
		Assert.Equal(-5, red.transform.position.y, 3);
		Assert.Equal(0.8f, red.transform.localRotation.angle, 3);
		red.useSpeedInsteadOfForce = false;
		Run(10);
		Input.Set("Player1H1", 0);
		Assert.Equal(5.4f, red.rigidbody.velocity.x, 3);
	}

	[Fact]
	public void StickyButtonShowsAndPlaysUntilTheBurgerIsFinished() {
		StartRound();
		Player red = All<Player>()[0];
		Input.Set("Player1A", 1);
		Run(1);
		// Alpha is 0.5 while A is held and 0.1 once it is released. The press and the release each
		// play startStop, hence the count of 2.
		Assert.Equal(0.5f, red.stickyCube.renderer.material.color.a);
		Input.Set("Player1A", 0);
		Run(1);
		Assert.Equal(0.1f, red.stickyCube.renderer.material.color.a);
		Assert.Equal(2, Played("startStop"));
		Pick(red, "Upper Bun");
		Press("Player1A", 1);
		Assert.Equal(3, Played("startStop"));
	}

	[Fact]
	public void StickyPartStacksOnePiecePerPressButNoPieceStackedAlready() {
		StartRound();
		Player red = All<Player>()[0], blue = All<Player>()[1];
		float stickyHeight = red.stickyCube.position.y;
		Input.Set("Player1A", 1);
		Run(1);
		Ingredient tomato = Loose("Tomato"), cheese = Loose("Cheese");
		tomato.transform.position = red.stickyCube.position;
		// Cheese arrives a frame later while A is still held from the same press, and the checks
		// below expect it to stay loose.
		Run(1);
		cheese.transform.position = red.stickyCube.position;
		Run(2);
		Assert.Equal(new[] { "Tomato" }, red.ingredients);
		Assert.Equal(red, tomato.ConnectedPlayer);
		Assert.Equal(1, Played("collect"));
		// The sticky part rises by 0.5, the height of one stacked piece.
		Assert.Equal(stickyHeight + 0.5f, red.stickyCube.position.y, 3);
		Assert.Contains(All<Ingredient>(), piece => piece.name == "Tomato" && piece.transform.position.Equals(Vector3.zero));
		Input.Set("Player1A", 0);
		Run(1);
		Press("Player1A", 2);
		Assert.Equal(new[] { "Tomato", "Cheese" }, red.ingredients);
		// Blue is put 0.5 below Red's stacked tomato and is expected to gain nothing from it.
		blue.transform.position = tomato.transform.position + new Vector3(0, -0.5f);
		Press("Player2A", 2);
		Assert.Empty(blue.ingredients);
	}

	[Fact]
	public void AnIngredientHittingAWallDropsACopyAtTheCentreAndLeavesTheScene() {
		StartRound();
		Ingredient patty = Loose("Patty");
		int pieces = All<Ingredient>().Length;
		// y = 7 is the top wall's centre, so the overlap is caught in this frame's physics step.
		patty.transform.position = new Vector3(0, 7);
		Run(1);
		Assert.DoesNotContain(patty.rigidbody, All<Rigidbody>());
		Assert.Equal(pieces, All<Ingredient>().Length);
		Assert.Contains(All<Ingredient>(), piece => piece.name == "Patty" && piece.transform.position.Equals(Vector3.zero));
	}

	[Fact]
	public void APerfectBurgerEndsTheRoundAndWins() {
		foreach (string piece in StartRound())
			Pick(All<Player>()[0], piece);
		Assert.Equal("Perfect!", Shown("Red Score"));
		Assert.Equal("Red won with a perfect sandwich!", Shown("Winner"));
		Assert.Equal(new Color(1, 0, 0), All<TextMesh>().Single(text => text.name == "Winner").renderer.material.color);
		Assert.Equal(1, Played("burgerFinished"));
	}

	[Fact]
	public void OtherOrderAndExtraPiecesScoreAndTheRoundEndsWhenEveryoneHasFinished() {
		string[] recipe;
		// Rerolls until the first two pieces differ, so swapping them changes the order, and until
		// some kind is missing from the recipe, so Blue has an extra piece to take.
		do
			recipe = StartRound();
		while (recipe[0] == recipe[1] || Example.kinds.All(recipe.Contains));
		Player red = All<Player>()[0], blue = All<Player>()[1];
		foreach (string piece in new[] { recipe[1], recipe[0], recipe[2], recipe[3], recipe[4] })
			Pick(red, piece);
		Assert.Equal("5 - 0 = 5", Shown("Red Score"));
		Assert.Null(Shown("Winner"));
		Assert.InRange(int.Parse(Shown("Timer")), 21, 23);
		Pick(blue, Example.kinds.Except(recipe).First());
		Pick(blue, "Upper Bun");
		Assert.Equal("1 - 1 = 0", Shown("Blue Score"));
		Assert.Equal("Red won with a score of 5!", Shown("Winner"));
	}

	[Fact]
	public void AfterTheRoundReturnPlaysAgainAndEscapeGoesBackToTheTitle() {
		StartRound();
		Pick(All<Player>()[0], "Upper Bun");
		Pick(All<Player>()[1], "Upper Bun");
		Assert.Equal("Tie!", Shown("Winner"));
		Press("return", 1);
		Assert.Equal(1, Time.timeScale);
		Assert.Null(Shown("Winner"));
		Assert.Equal("45", Shown("Timer"));
		Press("escape", 1);
		Assert.Equal("Title", Application.loadedLevelName);
	}
}
