/*
 * Ingredients that hit this wall are destroyed and replaced by a fresh copy spawned at the origin.
 */
using UnityEngine;

public class DestroyWall : MonoBehaviour {

	void OnCollisionEnter(Collision collision)
    {
		Ingredient ingredient = collision.transform.GetComponent<Ingredient>();
		
		if (ingredient != null) {
			GameManager.CreateIngredient(ingredient);
	        Destroy(ingredient.gameObject);
		}
    }
}
