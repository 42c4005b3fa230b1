using UnityEngine;

/// <summary>
/// Removes its object once timeToLive counts down to zero; zero or less at start means it lives on.
/// </summary>
public class Explosion : MonoBehaviour {
	public float timeToLive;
	// Use this for initialization
	public void Start () {
		
	}
	
	// Update is called once per frame
	public void Update () {
		if (timeToLive > 0){
			timeToLive = timeToLive - Time.deltaTime;
			if(timeToLive <= 0)
				Destroy(this.gameObject);
		}
	}
}
