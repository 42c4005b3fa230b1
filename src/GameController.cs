/*
 * Runs the game as a string state machine over "title", "play" and "gameover". OnGUI draws the
 * title and game-over menus, and their Play buttons call ResetGame, which rebuilds the two terrain
 * pieces and resets the counters before switching to play. During play, Update spawns traffic on a
 * timer that scales with player speed, moves traffic and culls objects left behind the player, and
 * leapfrogs the terrain. It also tracks the player's lateral offset from this object. Drifting too
 * far sideways, or a collision reported by PlayerControl, calls EndGame, and its three-second
 * timer leads to ActualEndGame, which saves the high score and clears every tracked object.
 */
using UnityEngine;
using System.Collections;



public class GameController : MonoBehaviour {
	public Transform player;
	public Transform speedUp;
	public Transform[] items;
	public Transform[] otherCars;
	public float otherCarSpeed = 25f;
	public AudioClip speedUpSound;
	public float initialTimeToNextCar = 2f;
	/// <summary>
	/// -1 is the sentinel for no game-over in progress: EndGame returns early unless it holds -1,
	/// Update counts it down while positive, and PlayerControl blocks jumping and movement while it
	/// differs from -1.
	/// </summary>
	public float endGameTimer = -1;
	
	/// <summary>
	/// Seconds until the next traffic car, counted down in Update by deltaTime scaled by the
	/// player's speed ratio.
	/// </summary>
	private float timeToNextCar = 2;
	/// <summary>
	/// Rises by one for each traffic car the player passes, and drives the spawn interval, the
	/// speed-up every fifth level, the bonus every tenth and the wider car choice past ten.
	/// </summary>
	private int level;
	private int score;
	private float instructionsFadeTime;
	private int highScore;
	private bool displayLabel;
	
	/// <summary>
	/// Tracked spawned objects, so Update can cull those left behind and ActualEndGame can destroy
	/// all of them; DestroyObj removes its target from both traffic and pickups.
	/// </summary>
	public UnityScript.Lang.Array pickups = new UnityScript.Lang.Array();
	public UnityScript.Lang.Array traffic = new UnityScript.Lang.Array();
	public UnityScript.Lang.Array scenery = new UnityScript.Lang.Array();
	private Vector3 playerOriginalPosition;
	/// <summary>
	/// Length of one terrain piece along z. With terrain1 at 0 and terrain2 at 400, terrain1 jumps
	/// to 800 once the player passes z 410, landing ahead of terrain2.
	/// </summary>
	private float baseMapDistance = 400.0f;
	
	public Transform terrain1;
	public Transform terrain2;
	public Transform terrain1Prefab;
	public Transform terrain2Prefab;

	
	public Transform scoreGUI;
	public Transform instructions;
	public GUIStyle customPauseButton;
	public Transform endCamera;

	
	public GUIStyle customPlayButton;
	public GUIStyle customMoreGamesButton;
	public GUIStyle customMusicButton;
	public GUIStyle customTitle;
	public GUIStyle customTitleBackground;
	public string gameState;
	public GUIStyle gameOverStyle;
	public GUIStyle customFreeGamesButton;
	public GUIStyle customHomeButton;
	public GUIStyle customScoreLabel;


	public void Awake ()
	{
		Application.targetFrameRate = 60;
	}

	public void ShowAd ()
	{
		PlayerPrefs.SetInt("showAds", 1);
	}

	/// <summary>
	/// Runs as a coroutine: one-time setup, then an endless loop that flips displayLabel every half
	/// second, which makes the game-over score blink.
	/// </summary>
	public IEnumerator Start ()
	{
		gameState = "title";
		// CHECK IF MUSIC WAS PAUSED ON LAST PLAY
		if (PlayerPrefs.HasKey("mute") && PlayerPrefs.GetInt("mute") == 1){
			((AudioSource)GameObject.Find("Music").GetComponent(typeof(AudioSource))).Pause();		
		}
		// SCALE SCORE HUD
		scoreGUI.guiText.fontSize = (int)(scoreGUI.guiText.fontSize * Screen.width / 960f);
		highScore = PlayerPrefs.GetInt("HighScore");
		// SCALE FUNCTION BUTTONS
		customScoreLabel.fontSize = (int)(customScoreLabel.fontSize  * ((float)Screen.width / 1024));
		// Captured once so that both ResetGame and ActualEndGame can return the player to the
		// starting point.
		playerOriginalPosition = player.position;
		PlayerPrefs.SetInt("cacheAds", 1);
		
		// FLASH THE SCORE LABEL ON/OFF
		while(true){
			displayLabel = true;
			yield return new WaitForSeconds(.5f);
			displayLabel = false;
			yield return new WaitForSeconds(.5f);	
		}
	}

	public void ResetGame ()
	{
		PlayerPrefs.SetInt("cacheAds", 1);
		// Unassigned or already destroyed terrain references test false, so the first reset only
		// instantiates.
		if (terrain1){
			Destroy(terrain1.gameObject);
		}
		if (terrain2){
			Destroy(terrain2.gameObject);
		}  				    					  	    			
		terrain1 = Instantiate(terrain1Prefab, Vector3.zero, Quaternion.identity) as Transform;
		terrain2 = Instantiate(terrain2Prefab, new Vector3(0.0f, 0.0f, baseMapDistance), Quaternion.identity) as Transform;
			
		player.position = playerOriginalPosition;
		endGameTimer = -1;
		timeToNextCar = initialTimeToNextCar;
		level = 1;
		score = 0;
		scoreGUI.guiText.text = "SCORE: 0";
		// Instructions stay visible for three seconds of play, and Update then hides them.
		instructionsFadeTime = 3.0f;
		
		instructions.active = true;
		gameState = "play";
		endCamera.active = false;
		player.Find("Main Camera").active = true;
		((AudioSource)player.GetComponent(typeof(AudioSource))).Play();
		((AudioSource)scoreGUI.GetComponent(typeof(AudioSource))).Play();
	}
	
	public void Update ()
	{
		if(gameState == "play"){
			if (instructionsFadeTime >0 ){
				instructionsFadeTime = instructionsFadeTime - Time.deltaTime;
				if (instructionsFadeTime <= 0)
					instructions.active = false;
			}
			if (timeToNextCar <= 0){
				AddOtherTrafficCar();
				// The interval shrinks by 4% of the initial value per level, with a floor of one
				// second: with an initial value of 2, level 10 gives 1.2 s, and level 15 gives 0.8
				// s, which is clamped to 1.0.
				timeToNextCar =initialTimeToNextCar * (1 - .04f*level);
				if (timeToNextCar < 1.0f)
					timeToNextCar = 1.0f;
			}
			else{
				// Faster running drains the timer faster: at moveSpeed 75 against initialSpeed 50
				// the timer loses 1.5 s per second.
				timeToNextCar = timeToNextCar - Time.deltaTime*((PlayerControl)player.GetComponent(typeof(PlayerControl))).moveSpeed/((PlayerControl)player.GetComponent(typeof(PlayerControl))).initialSpeed;
			}

				
								
			// Iterates a copy so that Remove inside the loop does not change the list being
			// enumerated; pickups are culled 10 units behind the player, traffic and scenery 20.
			foreach (Transform p in pickups.slice(0)){
				if (p.position.z < player.position.z - 10){
					pickups.Remove(p);
					Destroy(p.gameObject);
				}
			}
			foreach (Transform car in traffic.slice(0)){
				car.Translate ((new Vector3( 0f,0f,((OtherCarControl)car.GetComponent(typeof(OtherCarControl))).speed )* Time.deltaTime));
				// Each car passed adds a level and 10 points.
				if (car.position.z < player.position.z - 20){
					traffic.Remove(car);
					Destroy(car.gameObject);
					level ++;			
					AddScore(10);

					// Level 10 meets both tests, so it raises base speed by 5%, spawns pickups and
					// also spawns a bonus.
					if (level % 5 == 0){
						PlayerControl p = (PlayerControl)player.GetComponent(typeof(PlayerControl));
						p.baseSpeed = p.baseSpeed *1.05f;
						SpawnPickups();
					}
					if (level % 10 == 0){
						SpawnBonus();
					}
				}
			}
			foreach (Transform s in scenery.slice(0)){
				if (s.position.z < player.position.z - 20){
					scenery.Remove(s);
					Destroy(s.gameObject);
				}
			}
			// CONTROL MAP /scenery translation
			if (player.position.z > terrain1.position.z + baseMapDistance+10){
				
				Vector3 newPos = terrain1.position;
				newPos.z = newPos.z + baseMapDistance*2;
				terrain1.position = newPos;
			}
			if (player.position.z > terrain2.position.z + baseMapDistance+10){
				
				Vector3 newPos = terrain2.position;
				newPos.z = newPos.z + baseMapDistance*2;
				terrain2.position = newPos;
			}

			// Keep camera centered
			
			float cameraPosition = this.transform.position.x + (player.transform.position.x - this.transform.position.x)/1.25f;
			Vector3 newCamPos = player.Find ("Main Camera").position;
			newCamPos.x =cameraPosition;
			player.Find ("Main Camera").position = newCamPos;
			
			// A lateral offset beyond 6 units either way ends the run.
			if (((this.transform.position.x - player.transform.position.x) > 6 ) || (this.transform.position.x - player.transform.position.x) < -6){
				EndGame ();
			}
			if (endGameTimer > 0){
				endGameTimer = endGameTimer - Time.deltaTime;
			}
			// ActualEndGame fires on the first frame the countdown reaches zero or below; -1 is
			// excluded, and the state change to gameover stops this block from running again.
			if (endGameTimer <= 0 && endGameTimer !=-1 ){
			ActualEndGame();	
			}
		}
	}
	public void OnGUI(){
		
		// The pause button is sized from a 960x640 reference layout, while the menus below use
		// 2048x1536.
		if ((gameState == "play") && (GUI.Button(new Rect(10, 10, 100*Screen.width/960f, 100*Screen.height/640f), "", customPauseButton))){
				TogglePause ();
		}
		
		if (gameState == "title"){
			GUI.Box(new Rect(0, 0, Screen.width, Screen.height), "", customTitleBackground);
			GUI.Box(new Rect(0.45f*Screen.width, 0.5f*Screen.height, 1055*Screen.width/2048, 338*Screen.height/1536), "", customTitle);	
			if (GUI.Button(new Rect(Screen.width*0.57f,Screen.height*0.73f,  531*Screen.width/2048, 170*Screen.height/1536), "", customPlayButton)){
				ResetGame();
			}
			if (GUI.Button(new Rect(Screen.width*0.57f,Screen.height*0.87f,  531*Screen.width/2048, 170*Screen.height/1536), "", customMoreGamesButton)){
				ShowAd();
			}
			if (GUI.Button(new Rect(Screen.width*0.9f,Screen.height*0.86f,  160*Screen.width/2048, 161*Screen.height/1536), "", customMusicButton)){
				// A stored 1 means muted; a missing key counts as unmuted, so the first press
				// mutes, and every change is saved at once.
				if (PlayerPrefs.HasKey("mute") && PlayerPrefs.GetInt("mute") == 1){
					PlayerPrefs.SetInt("mute", 0);
					PlayerPrefs.Save();
					((AudioSource)GameObject.Find("Music").GetComponent(typeof(AudioSource))).Play();
				}
				else if (PlayerPrefs.HasKey("mute") && PlayerPrefs.GetInt("mute") == 0 || !PlayerPrefs.HasKey("mute")){
					PlayerPrefs.SetInt("mute", 1);
					PlayerPrefs.Save();
					((AudioSource)GameObject.Find("Music").GetComponent(typeof(AudioSource))).Pause();
				}
			}
		}
		if (gameState == "gameover"){			
			GUI.Box(new Rect(0, 0, Screen.width, Screen.height), "", gameOverStyle);
			if(displayLabel == true){
				// The score shows only while displayLabel is true, blinking at the rate set by
				// Start's loop; the high score stays steady.
				GUI.Label(new Rect(1190*Screen.width/2048, 516*Screen.height/1536, 400*Screen.width/2048, 100*Screen.height/1536), ""+score, customScoreLabel);
			}
			GUI.Label(new Rect(1190*Screen.width/2048, 316*Screen.height/1536, 400*Screen.width/2048, 100*Screen.height/1536), ""+highScore, customScoreLabel);			
			
			if (GUI.Button(new Rect(Screen.width*0.55f,Screen.height/1.8f,  531*Screen.width/2048, 170*Screen.height/1536), "", customPlayButton)){
				ResetGame();
			}			
			if (GUI.Button(new Rect(Screen.width*0.55f,Screen.height/1.35f,  583*Screen.width/2048, 187*Screen.height/1536), "", customFreeGamesButton)){
				ShowAd();
			}
			// Home returns to the title without resetting, and the title's Play button runs
			// ResetGame later.
			if (GUI.Button(new Rect(Screen.width*0.05f,Screen.height*0.75f,  583*Screen.width/2048, 188*Screen.height/1536), "", customHomeButton)){
				gameState = "title";
				ShowAd();
			}
		}
	}
	
	/// <summary>
	/// Called by Bullet for obstacles it hits and by Pickup when the player touches one. A
	/// speedUp-tagged object multiplies moveSpeed by 1.5 and shows Fire1, and PlayerControl then
	/// decays moveSpeed back toward baseSpeed. The object is then removed from whichever list holds
	/// it and destroyed, and it scores 10.
	/// </summary>
	public void DestroyObj(Transform obstacle){
		if (obstacle.gameObject.CompareTag("speedUp")){
			((PlayerControl)player.GetComponent(typeof(PlayerControl))).moveSpeed = ((PlayerControl)player.GetComponent(typeof(PlayerControl))).moveSpeed * 1.5f;
			AudioSource.PlayClipAtPoint(speedUpSound, player.position);
			player.transform.Find("Fire1").active = true;
		}

		traffic.Remove(obstacle);
		pickups.Remove(obstacle);
		Destroy(obstacle.gameObject);
		((AudioSource)this.GetComponent(typeof(AudioSource))).Play();
		AddScore(10);
	}

	public void AddOtherTrafficCar()
	{
		// Random.Range with integers excludes the upper bound, so only the first four prefabs are
		// used until level exceeds 10, then the first six; otherCars must hold that many.
		int carTypeCount = 4;
		if (level > 10)
			carTypeCount = 6;

		Transform other = otherCars[Random.Range(0,carTypeCount)];
		// Spawn x spans -4 to +3.9 around this object in steps of 0.1, 200 units ahead of the
		// player; speed is then scaled by a random 0.7 to 1.0.
		Transform otherInstantiated = Instantiate(other, new Vector3(this.transform.position.x -4+.1f*Random.Range(0,80) , this.transform.position.y, player.position.z+200), this.transform.rotation) as Transform;
		traffic.Add (otherInstantiated);
		((OtherCarControl)otherInstantiated.GetComponent(typeof(OtherCarControl))).speed = ((OtherCarControl)otherInstantiated.GetComponent(typeof(OtherCarControl))).speed *Random.Range(.7f,1f);
	}

	
	public void SpawnBonus()
	{
		Transform pickupInstantiated = Instantiate(speedUp, new Vector3(this.transform.position.x -4+.1f*Random.Range(0,80) , this.transform.position.y, player.position.z+200), this.transform.rotation) as Transform;
		pickups.Add(pickupInstantiated);
	}


	public void SpawnPickups()
	{
		float previousPosition = player.position.x;
		// Spawns up to 10 copies of one randomly chosen item, 20 units apart, starting 400 ahead.
		// Each copy's x is a random walk of up to 0.7 from the previous one, starting at the
		// player's x, and is set to 5 or -5 once it leaves 5 units either side of this object.
		int pickupCount = Mathf.Min(level, 10);
		Transform pickup = items[Random.Range(0,items.Length)];
		for(int i = 0; i < pickupCount; i++){
			float newPosition = previousPosition + (Random.Range(-.7f,.7f));
			if (newPosition > this.transform.position.x + 5)
				newPosition = 5;
			if (newPosition < this.transform.position.x - 5)
				newPosition = -5;
			Transform pickupInstantiated = Instantiate(pickup, new Vector3(newPosition , this.transform.position.y, player.position.z+400+i*20.0f), this.transform.rotation) as Transform;
			pickups.Add(pickupInstantiated);
			previousPosition = newPosition;
		}		
	}

	public void AddScore(int addAmount)
	{
		score += addAmount;
		scoreGUI.guiText.text = "SCORE: " + score;		
	}

	/// <summary>
	/// A zero timeScale freezes everything driven by deltaTime, and AudioListener.pause silences
	/// audio; instructions are shown while paused.
	/// </summary>
	public void TogglePause()
	{
		if (Time.timeScale == 0f ){
			Time.timeScale = 1f;
			AudioListener.pause = false;
			instructions.active = false;
		}
		else{
			instructions.active = true;
			Time.timeScale = 0f;
			AudioListener.pause = true;
		}
	}

	/// <summary>
	/// Knocks the player 3 units back along its local forward axis. The main camera's view is
	/// handed to the end camera, tilted 15 degrees. The timer is then started; the sentinel check
	/// makes repeated calls during the countdown do nothing.
	/// </summary>
	public void EndGame()
	{
		if(endGameTimer != -1)
			return;
		player.transform.Translate( Vector3.forward* -3f);
		((PlayerControl)player.GetComponent(typeof(PlayerControl))).StopSound();
		endCamera.position = player.Find ("Main Camera").transform.position;
		endCamera.rotation = player.Find ("Main Camera").transform.rotation;
		endCamera.Rotate(Vector3.right*15);
		endCamera.active = true;
		player.Find ("Main Camera").active = false;
		((AudioSource)endCamera.GetComponent(typeof(AudioSource))).Play();
		
		endGameTimer = 3;
		player.Find ("Archu").animation.Play("Death");
	}

	public void ActualEndGame()
	{			
		// The high score is written when the score beats the stored one or none is stored yet.
		if (PlayerPrefs.HasKey("HighScore") && PlayerPrefs.GetInt("HighScore") < score || !PlayerPrefs.HasKey("HighScore")) {
			PlayerPrefs.SetInt ("HighScore", score);
			highScore = score;
		}
		PlayerPrefs.Save ();
		gameState = "gameover";
								
		foreach (Transform p in pickups.slice(0)){
			pickups.Remove(p);
			Destroy(p.gameObject);
		}
		foreach (Transform car in traffic.slice(0)){
			traffic.Remove(car);
			Destroy(car.gameObject);
		}
		foreach (Transform s in scenery.slice(0)){
			scenery.Remove(s);
			Destroy(s.gameObject);
		}
		// Terrain is left in place here; ResetGame replaces it at the next start.
		player.position = playerOriginalPosition;
		ShowAd();
	}
}
