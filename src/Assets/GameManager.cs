/*
 * Runs one timed round. Start builds a random target sandwich as a preview stack and sets the
 * clock. The clock counts down in real seconds, and at zero each player's stacked ingredient names
 * are scored against the target and the winner is shown. Player.AttachIngredient calls
 * BurgerFinished when a stack is capped, which shortens the clock. After SetGameOver freezes time,
 * Update only watches for restart or exit.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class GameManager : MonoBehaviour {
    [SerializeField]
    private float timeLeft;
    
    [SerializeField]
    private float timeScale;
	
	[SerializeField]
	private Ingredient[] ingredients;
	
	[SerializeField]
	private GameObject lowerBread;
	[SerializeField]
	private Ingredient upperBread;
	[SerializeField]
	private Vector3 burgerPreviewPosition;
	[SerializeField]
	private int minTime;
	[SerializeField]
	private int timePerIngredient;
	[SerializeField]
	private int burgerFinishedTimeOffset;
	[SerializeField]
	private float ingredientsPositionRandomizer;
		
	public GameObject playerPrefab;
	public TextMesh timer;
    public Color[] playerColor;
	public TextMesh wonText;
	public TextMesh scoringDescriptionText;
	public TextMesh restartText;
	
	private bool gameOver = false;
	private bool checkForWinning = false;
	
	private Player[] players;
	
	private List<string> expectedIngredients;
	private int burgerFinishedCount = 0;
	
	// Use this for initialization
	void Awake () {
		// Filled in Awake, before Start creates the preview burger, so that burger's Player is
		// never scored.
		players = (Player[]) FindSceneObjectsOfType(typeof(Player));
        Time.timeScale = timeScale;
	}
	void Start () {
		gameOver = false;
		
		// Four random picks plus the upper bread; the returned names are the target order.
		expectedIngredients = MakeExampleSandwich(CreateSandwichIngredients(5));
		
		// Runs after the preview is built, so the replacement copies that AttachIngredient spawned
		// at the origin get scattered too.
		RandomizeIngredientsPositions();
	}

	void RandomizeIngredientsPositions() {
		Ingredient[] ingredients = (Ingredient[]) FindSceneObjectsOfType(typeof(Ingredient));
		foreach (var ingredient in ingredients) {
			if (ingredient.ConnectedPlayer != null)
				continue;
			ingredient.transform.Translate(Random.insideUnitCircle * ingredientsPositionRandomizer);
		}
	}
	
	Ingredient[] CreateSandwichIngredients(int count) {
		List<Ingredient> newIngredients = new List<Ingredient>();
		// Random picks may repeat; the int overload of Random.Range excludes ingredients.Length,
		// which keeps every index valid.
		for (int i = 0; i < count-1; ++i) {
			Ingredient ingredient = ingredients[Random.Range(0, ingredients.Length)];
			newIngredients.Add(ingredient);
		}
		newIngredients.Add(upperBread);
		return newIngredients.ToArray();
    }
	
	// Update is called once per frame
	void Update () {
        //	Escape
        if (Input.GetKey(KeyCode.Escape) || Input.GetKeyDown("joystick button 6")) {
            Application.LoadLevel("Title");
            return;
        }
        
		if (gameOver) {
            if (Input.GetKeyDown("joystick button 7") || Input.GetKeyDown("return") || Input.GetMouseButton(0)) {
				// SetGameOver left the global timeScale at 0, and that value survives loading a
				// level, so it is restored first.
				Time.timeScale = 1;
                Application.LoadLevel("Game");
            }
			return;
		}
		if (checkForWinning) {
			checkForWinning = false;
			CheckForWinningCondition();
		}
		
        // deltaTime is scaled by timeScale, so this counts real seconds: at timeScale 2, a 0.04
        // deltaTime removes 0.02.
        timeLeft -= Time.deltaTime / Time.timeScale;
		
        if ( timeLeft <= 0 )
        {
            timeLeft = 0f;
            FindOutWinner();
        }

        timer.text = Mathf.Ceil(timeLeft).ToString();
	}
	
	/// <summary>
	/// Keeps the source name because Instantiate appends "(Clone)" and scoring compares names.
	/// </summary>
	public static void CreateIngredient(Ingredient ingredient) {
		GameObject o = (GameObject)Instantiate( ingredient.gameObject, Vector3.zero, Quaternion.identity );
		o.name = ingredient.name;
	}
	
	void CheckForWinningCondition() {
		
	}
	
	void FindOutWinner() {
		Ingredient[] ingredients = (Ingredient[]) FindSceneObjectsOfType(typeof(Ingredient));
		foreach (var ingredient in ingredients) {
			if (ingredient.ConnectedPlayer == null) {
				if (Mathf.Abs(ingredient.transform.position.z) < 1) {
					Destroy(ingredient.gameObject);
				}
			}
		}
        	
		bool hasPerfectSandwich = false;
		bool perfectSandwich;
		
		List<Player> bestPlayers = new List<Player>();
		// If every score is below -1, nobody is collected and the result is reported as a tie.
		float bestScore = -1;
		foreach (var player in players) {
            float score = ScorePlayer(player, out perfectSandwich);
			hasPerfectSandwich |= perfectSandwich;
			if (score > bestScore) {
				bestScore = score;
				bestPlayers.Clear();
				bestPlayers.Add(player);
			}
			else if (score == bestScore) {
				bestPlayers.Add(player);
			}
		}
		if (bestPlayers.Count == 1) {
			string winMessage = bestPlayers[0].playerName;
			// Set when any player had a perfect sandwich, not only the winner.
			if (hasPerfectSandwich) {
				winMessage += " won with a perfect sandwich!";
			} else
                winMessage += " won with a score of " + bestScore + "!";
			SetGameOver(winMessage, bestPlayers[0].renderer.material.color);
		}
		else {
			SetGameOver("Tie!", Color.white);
		}
	}
	
	/// <summary>
	/// Scores by multiset matching: each target name consumes one matching player entry, and
	/// leftovers count against the player. For example, target A,B,A and player A,A,C give 2
	/// correct, 1 incorrect and 1 point.
	/// </summary>
	int ScorePlayer(Player player, out bool correct) {
        int points = 0;
		
		List<string> playerIngredients = new List<string>();
		List<string> worldIngredients = new List<string>();
		
		playerIngredients.AddRange(player.ingredients);
		worldIngredients.AddRange(expectedIngredients);
		
		int correctCount = 0;
		
		// Step one: correct ingredients
		foreach (var name in worldIngredients) {
			//	A correct ingredient
			if (playerIngredients.Contains(name)) {
				correctCount++;
			}
			playerIngredients.Remove(name);
		}
		
		int incorrectCount = playerIngredients.Count;
		
		playerIngredients.Clear();
		playerIngredients.AddRange(player.ingredients);
		worldIngredients.Clear();
		worldIngredients.AddRange(expectedIngredients);
		
		// Perfect means identical length and order; the same names stacked in another order still
		// score points but are not perfect.
		correct = playerIngredients.Count == worldIngredients.Count;
		if (correct) {
			for (int i = 0; i < playerIngredients.Count; ++i) {
				if (playerIngredients[i] != worldIngredients[i]) {
					correct = false;
					break;
				}
			}
		}
		
		player.wonText.gameObject.SetActive(true);
		
		points = correctCount - incorrectCount;
        if (correct)
        {
            player.wonText.text = "Perfect!";
        }
		else {
			player.wonText.text = string.Format("{0} - {1} = {2}", correctCount, incorrectCount, points);			
		}
		return points;
	}
	
	void SetGameOver(string message, Color color) {
		gameOver = true;
		Time.timeScale = 0;
		wonText.text = message;
		wonText.renderer.material.color = color;
		
		scoringDescriptionText.gameObject.SetActive(true);
		wonText.gameObject.SetActive(true);
		restartText.gameObject.SetActive(true);
	}
	
	List<string> MakeExampleSandwich(params Ingredient[] ingredients) {
		Vector3 burgerPosition = burgerPreviewPosition;
		GameObject burger = (GameObject)Instantiate(lowerBread, burgerPosition, Quaternion.identity);
		
		// The preview base's Player is used only to stack ingredients with AttachIngredient and
		// collect their names; it is destroyed afterwards, leaving the stacked objects in place.
		burger.GetComponent<Player>().lastAttachedIngredient = burger.transform;
		
		Transform currentTransform = burger.transform;
		Player burgerPlayer = burger.GetComponent<Player>();
		foreach (var ingredientSource in ingredients) {
			GameObject o = (GameObject)Instantiate(ingredientSource.gameObject, burgerPosition, Quaternion.identity);
			Ingredient ingredient = o.GetComponent<Ingredient>();
			ingredient.name = ingredientSource.name;
			Player.AttachIngredient(currentTransform, ingredient, burgerPlayer);
			currentTransform = ingredient.transform;
		}
		List<string> expectedSandwich = burgerPlayer.ingredients;
		Destroy(burger.GetComponent<Player>());
		// Assigned after the loop, which overwrites any change BurgerFinished made while stacking;
		// for example, minTime 30, timePerIngredient 10 and five ingredients give 80 seconds.
		timeLeft = minTime + ingredients.Length * timePerIngredient;
		return expectedSandwich;
	}
	
	public void BurgerFinished(Player player) {
		// Each finish halves the time, so 40 s becomes 20 s; once everyone has finished or a
		// sandwich is perfect, the time is set to zero and the round ends on the next Update.
		timeLeft = timeLeft / 2;
		
		bool perfectSandwich;
		ScorePlayer(player, out perfectSandwich);
	
		burgerFinishedCount++;
		if (burgerFinishedCount == players.Length || perfectSandwich) {
			timeLeft = 0;
		}
	}
}
