/*
 * Grabs touching ingredients for the owning player while its connect button is held.
 */
using UnityEngine;

public class BreadStickyPart : MonoBehaviour {
	
	public Player player;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}	
	
	void OnTriggerEnter(Collider collider)
    {
		HandleCollision(collider);
	}
	
	void OnTriggerStay(Collider collider)
    {
		HandleCollision(collider);
	}
	
	void HandleCollision(Collider collider) {
		Ingredient ingredient = collider.transform.GetComponent<Ingredient>();
		if (ingredient != null && player.ConnectButtonPressed && ingredient.ConnectedPlayer == null) {
	        Player.AttachIngredient(transform, ingredient, player);
			// Clearing the flag limits each press to one grab, since OnTriggerStay fires again on
			// the next physics step.
			player.ConnectButtonPressed = false;
		}
	}
}
