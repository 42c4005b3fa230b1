/*
 * Drives the player during play, steering from the A/D keys or device tilt and advancing at
 * moveSpeed. Space or a touch outside the top tenth of the screen jumps, up to twice before
 * landing, and each jump fires a bullet 0.7 s later. Hitting an obstacle or a wall calls
 * GameController.EndGame, and touching ground resets the jump count.
 */
using UnityEngine;

public class PlayerControl : MonoBehaviour {
	public float baseSpeed = 50f;
	public float baseTurningSpeed = 20f;
	public float moveThreshold = .05f;
	public float initialSpeed;
	public float moveSpeed;
	public Transform bullet;
	
	public GameController gameController;
	public Vector3 originalCameraPos;
	/// <summary>
	/// Jumps since the last ground contact, capped at two.
	/// </summary>
	public int airJumps = 0;
	/// <summary>
	/// Delay before the bullet from the latest jump; when the countdown crosses zero a bullet is
	/// spawned and pushed forward.
	/// </summary>
	public float shotTime = 0f;
	public AudioClip bulletAudio;
	public AudioClip jumpAudio;
	
	// Use this for initialization
	public void Start () {
		ResetGame();
		this.originalCameraPos = this.transform.Find("Main Camera").localPosition;
	}
	
	public void ResetGame(){
		this.moveSpeed = this.baseSpeed;
		this.initialSpeed = this.baseSpeed;
		airJumps = 0;
		shotTime = 0;
	}
	
	// Update is called once per frame
	public void Update () {
		if (gameController.gameState != "play")
			return;
		if(this.shotTime >0 ){
			shotTime = shotTime- Time.deltaTime;
			if (shotTime <= 0){
				Transform newBullet = Instantiate(bullet, this.transform.position, this.transform.rotation) as Transform;
				newBullet.rigidbody.AddForce(Vector3.forward*3000);
				AudioSource.PlayClipAtPoint(bulletAudio, this.transform.position);
			}
		}

		float moveHorizontal = 0;
		if (Input.GetKey ("a"))
			moveHorizontal = -baseTurningSpeed;
		if(Input.GetKey ("d"))
			moveHorizontal = baseTurningSpeed;

		float inputVal = Input.acceleration.x;
		
		if (Mathf.Abs(inputVal) > moveThreshold)	{
			// Tilt beyond the threshold overrides the keys, truncated to an integer: tilt 0.3 with
			// turning speed 20 gives 12.
			moveHorizontal = (int)(inputVal * baseTurningSpeed*2);
		}
		// Below base, speed grows by its own value per second; above base, it decays by 7% of its
		// value per second, so 75 against a base of 50 first loses 5.25 per second.
		if (moveSpeed < baseSpeed){
			this.moveSpeed = this.moveSpeed + this.moveSpeed*Time.deltaTime;
			this.transform.Find("Fire1").active = false;
		}
		if (moveSpeed > baseSpeed)
			this.moveSpeed = this.moveSpeed - this.moveSpeed*.07f*Time.deltaTime;

		if (Input.GetKeyDown ("space")||(Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Began  && !(Input.touches[0].position.y>=.9f*Screen.height)))
			if (Time.timeScale == 1 && gameController.endGameTimer == -1 && airJumps <2){
				Vector3 newPos = this.transform.position;
				newPos.y = newPos.y + 1;
				this.transform.position = newPos;
				this.transform.Find("Archu").animation.Play("Jump");
				this.transform.Find("Archu").animation.CrossFade("Attack0"+Random.Range(1,4));
				rigidbody.AddForce(Vector3.up*30000);
				airJumps ++;
				((AudioSource) this.transform.GetComponent(typeof(AudioSource))).Pause();
				shotTime = .7f;
				AudioSource.PlayClipAtPoint(jumpAudio, this.transform.position);
			}
		if (gameController.endGameTimer == -1)
			this.transform.Translate(new Vector3(moveHorizontal,0f,moveSpeed)*Time.deltaTime);
		((AudioSource)this.GetComponent(typeof(AudioSource))).pitch = 0.5f + (moveSpeed/initialSpeed)*0.5f;
	}

	
	public void OnCollisionEnter(Collision collision)
	{
		if (collision.gameObject.CompareTag("obstacle")){
			gameController.EndGame();
		}
		if (collision.gameObject.CompareTag("wall")){
			gameController.EndGame();
		}
		// Landing restarts the run animation and engine sound only during active play.
		if(collision.gameObject.CompareTag("ground") && gameController.endGameTimer == -1 && gameController.gameState == "play"){
			this.transform.Find("Archu").animation.Play("Run");
			airJumps = 0;
			((AudioSource) this.transform.GetComponent(typeof(AudioSource))).Play();
		}
	}
	public void StopSound(){
		((AudioSource) this.GetComponent(typeof(AudioSource))).Stop();
	}
}
