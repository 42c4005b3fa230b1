/*
 * Explodes on contact with anything not tagged Player, with effect and sound, then removes itself.
 * If the hit object is tagged obstacle, GameController.DestroyObj removes and scores that object,
 * and a second effect is spawned and destroyed after three seconds.
 */
using UnityEngine;
public class Bullet : MonoBehaviour {
	public AudioClip explosionSound;
	public Transform explosionPrefab;
 	public Transform explosionPrefab2;
	// Use this for initialization
	public void Start () {
		
	}
	
	// Update is called once per frame
	public void Update () {
		
	}

	public void OnTriggerEnter (Collider other) {
		if (!other.transform.CompareTag("Player")){
			Instantiate(explosionPrefab, this.transform.position, this.transform.rotation);
			AudioSource.PlayClipAtPoint(explosionSound, this.transform.position);
			Destroy(this.gameObject);
			if (other.transform.CompareTag("obstacle")){
				GameController gameController = (GameController)GameObject.Find("GameController").GetComponent(typeof(GameController));
				gameController.DestroyObj(other.transform);
				Transform explosion2 = Instantiate(explosionPrefab2, this.transform.position, this.transform.rotation) as Transform;
				Destroy(explosion2.gameObject, 3);
			}
		}
	}
}
