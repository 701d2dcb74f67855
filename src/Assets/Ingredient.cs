using UnityEngine;

public class Ingredient : MonoBehaviour {

	public bool endPiece;
	
	/// <summary>
	/// Null while loose; Player.AttachIngredient sets it when the piece is stacked.
	/// </summary>
	public Player ConnectedPlayer {get;set;}
	
	// Use this for initialization
	void Awake () {
		
	}
	
	// Use this for initialization
	void Start () {
		
	}
	
	void FixedUpdate () {
		if (ConnectedPlayer == null)
			return;
	}
}
