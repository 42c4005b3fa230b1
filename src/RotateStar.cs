using UnityEngine;

/// <summary>
/// Spins its object one full turn per second around the vertical axis.
/// </summary>
public class RotateStar : MonoBehaviour {

	// Use this for initialization
	public void Start () {
		
	}
	
	// Update is called once per frame
	// ROTATE PICKUPS
	public void Update () {
		transform.Rotate(new Vector3(0, 360*Time.deltaTime,0));
	}
}
