/*
 * Controls one player's stack. Each physics step, gamepad axes named from gamepadIndex move and
 * rotate the body, while pressing button A sets ConnectButtonPressed and releasing it clears it;
 * BreadStickyPart reads this flag before grabbing. The static AttachIngredient, also used for
 * GameManager's preview, records the ingredient's name for scoring, spawns a replacement, parents
 * the piece on top of lastAttachedIngredient and raises the sticky cube. An end piece hides the
 * sticky cube, which makes Finished true, stops button handling and, for an enabled Player,
 * reports to GameManager.BurgerFinished.
 */
using UnityEngine;
using System.Collections.Generic;

public class Player : MonoBehaviour {
	public AudioClip collect;
	public AudioClip startStop;
	public AudioClip burgerFinished;
	
	public string playerName;
	
	public TextMesh wonText;
	
	public Transform thruster1;
	public Transform thruster2;
	public Transform stickyCube;
	
	public Transform lastAttachedIngredient;
	private GameObject firstIngredientObject;
	
	private bool connectButtonPressed = false;
	
	public int gamepadIndex = 1;
	
	public bool useSpeedInsteadOfForce = true;
	public float speedMovement = 10.0f;
	public int forceMovement = 27;
	public float rotationSpeed = 4.0f;
	
	public List<string> ingredients = new List<string>();
	
	public int playerLayerStart {get;set;}
	
	// Use this for initialization
	void Start () {
		name = "Player: "+playerName;
	    lastAttachedIngredient = transform;
		
		stickyCube.renderer.material = new Material(stickyCube.renderer.material);
		ConnectButtonPressed = false;
	}
	
	// Update is called once per frame
	void Update () {
		string gamepadPrefix = "Player"+gamepadIndex;
		string buttonA = gamepadPrefix+"A";
		if (!Finished) {
			if (Input.GetButtonDown (buttonA)) {
				ConnectButtonPressed = true;
	            if (startStop != null) {
	                AudioSource.PlayClipAtPoint(startStop, Camera.main.transform.position);	
	            }

			}
			
			if (Input.GetButtonUp (buttonA) && ConnectButtonPressed) {
				ConnectButtonPressed = false;
	            if (startStop != null) {
	                AudioSource.PlayClipAtPoint(startStop, Camera.main.transform.position);	
	            }

			}
		}
	}
	
	void FixedUpdate() { 

		string gamepadPrefix = "Player"+gamepadIndex;
		
		Vector3 dir = new Vector3(Input.GetAxisRaw(gamepadPrefix+"H1"), Input.GetAxisRaw(gamepadPrefix+"V1"));
		float rotationAxis = Input.GetAxisRaw(gamepadPrefix+"Trigger");

		if (useSpeedInsteadOfForce) {
	        // Moves kinematically: at full stick, speedMovement 10 with fixedDeltaTime 0.02 gives
	        // 0.2 units per step, and zeroing velocity stops collisions from adding drift.
	        rigidbody.MovePosition(transform.position + dir * speedMovement * Time.fixedDeltaTime);
			rigidbody.velocity = Vector3.zero;
		}
		else {
			// InverseTransformDirection cancels AddRelativeForce's local-space conversion, so the
			// push follows the stick in world space.
			rigidbody.AddRelativeForce(transform.InverseTransformDirection(dir * forceMovement));
		}
		transform.RotateAround (Vector3.forward, rotationAxis * rotationSpeed * Time.fixedDeltaTime);
	}
	
	public bool ConnectButtonPressed {
		get {
			return connectButtonPressed;
		}
		set {
			connectButtonPressed = value;
			var color = stickyCube.renderer.material.color;
			// The sticky cube is half opaque while the button is held and faint otherwise.
			color.a = value?0.5f:0.1f;
			stickyCube.renderer.material.color = color;
		}
	}
	
	public static void AttachIngredient( Transform transform, Ingredient ingredient, Player player ) {
        if (player.collect != null)
        {
            AudioSource.PlayClipAtPoint(player.collect, Camera.main.transform.position);
        }
		player.ingredients.Add(ingredient.name);
		GameManager.CreateIngredient(ingredient);
		
		// World scale is captured before reparenting so it can be restored below.
		var baseScale = ingredient.transform.lossyScale;
		
		// Without its rigidbody, the ingredient simply follows its new parent.
		Destroy (ingredient.rigidbody);

        ingredient.gameObject.layer = player.gameObject.layer;
        ingredient.ConnectedPlayer = player;
		
		var go = new GameObject();
		go.transform.parent = player.lastAttachedIngredient;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		
		ingredient.transform.parent = go.transform;
		

		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;		
		ingredient.transform.localRotation = Quaternion.identity;
		ingredient.transform.localPosition = Vector3.zero;
		// Raises the holder above its parent by half of each box collider's height, so sizes 1 and
		// 0.4 give an offset of 0.7.
		go.transform.localPosition = Vector3.up*(((BoxCollider)transform.GetComponent("BoxCollider")).size.y/2 + ((BoxCollider)ingredient.GetComponent("BoxCollider")).size.y/2);
		ingredient.transform.localScale = Vector3.one;
		// Dividing the saved world scale by the scale inherited at localScale one restores the
		// original size: a base of 2 under a parent scale of 0.5 gives a local scale of 4.
		ingredient.transform.localScale = new Vector3(baseScale.x/ingredient.transform.lossyScale.x, baseScale.y/ingredient.transform.lossyScale.y, baseScale.z/ingredient.transform.lossyScale.z);
		
		player.lastAttachedIngredient = ingredient.transform;
		if( player.firstIngredientObject == null ) player.firstIngredientObject = go;
		if (player.stickyCube != null) {
			// Keeps the sticky cube at the top of the growing stack.
			player.stickyCube.transform.localPosition += Vector3.up*ingredient.GetComponent<BoxCollider>().size.y;
	        if (ingredient.endPiece)
	        {
	            player.stickyCube.gameObject.SetActive(false);
				if (player.enabled) {
		            var gameManager = (GameManager)FindObjectOfType(typeof(GameManager));
		            if (player.burgerFinished != null)
		            {
		                AudioSource.PlayClipAtPoint(player.burgerFinished, Camera.main.transform.position);
		            }
		            gameManager.BurgerFinished(player);
		        }
			}
		}
	}
	
	public bool Finished {
        get
        {
            // Finished has no flag of its own; it becomes true once AttachIngredient hides the
            // sticky cube.
            return !stickyCube.gameObject.activeSelf;
        }
	}
}
