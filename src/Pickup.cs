using UnityEngine;

/// <summary>
/// Collectible that hands itself to the GameController when the player touches it.
/// </summary>
public class Pickup : MonoBehaviour {

	// Use this for initialization
	public void Start () {
		
	}
	
	// Update is called once per frame
	public void Update () {
		
	}
	// CALLED DURING COLLISIONS FOR HANDLING PICKUPS
	public void OnTriggerEnter (Collider other) {
		// Relies on an object named exactly GameController holding that component.
		if (other.transform.CompareTag("Player")){
			GameController gameController = (GameController)GameObject.Find("GameController").GetComponent(typeof(GameController));
			gameController.DestroyObj(this.transform);
		}
	}
}
