/*
 * Drives a screen-space GUITexture button whose action depends on its GameObject name. Start sizes
 * and centres it, finds the Player and greys out locked level buttons, and OnEnable matches the
 * sound toggles to the current volume. Update fades the button unless it is hovered and enabled. A
 * left click on a fully opaque button runs its action, then shows somethingToShow and hides
 * somethingToHide.
 */
using UnityEngine;
[System.Serializable]
public class Button : MonoBehaviour {
	Player player;
	public GameObject somethingToShow;
	public GameObject somethingToHide;
	public bool clicked = false;
	public Texture2D disabledImg;
	Texture2D oriImg;
	public Boo.Lang.ICallable callBack;


	void Start () {
		Rect tmp;
		// Width is localScale.x times Screen.width/800, so a scale of 100 on a 1600-pixel-wide
		// screen gives 200. The inset is then offset by minus half its size to centre it.
		// pixelInset is a struct, so each edit has to be written back.
		if(transform.localScale.x>0 && transform.localScale.y>0){
			float xb = transform.localScale.x*Screen.width/800;
			float yb = transform.localScale.x*Screen.height/480;

			tmp = guiTexture.pixelInset;
			tmp.width = xb;
			guiTexture.pixelInset = tmp;

			tmp = guiTexture.pixelInset;
			tmp.height = yb;
			guiTexture.pixelInset = tmp;
			
			xb = -guiTexture.pixelInset.width * .5f;
			
			tmp = guiTexture.pixelInset;
			tmp.x = xb;
			guiTexture.pixelInset = tmp;
			
			yb = -guiTexture.pixelInset.height * .5f;
			
			tmp = guiTexture.pixelInset;
			tmp.y = yb;
			guiTexture.pixelInset = tmp;
						
		}
		GameObject p1 = GameObject.FindGameObjectWithTag("Player");
		if(p1){
			player =(Player) p1.GetComponent(typeof(Player));
		}
		oriImg = (Texture2D)guiTexture.texture;
		
		if(gameObject.name.Contains("level")){
		// Needs a digit at name index 5, so "level3" gives 3. Levels from 2 up get disabledImg
		// unless the previous level's saved rank is 3 or better, and a missing rank defaults to 4,
		// which locks the level.
		int tmpInt = int.Parse(gameObject.name.Substring(5,1)) ;
		if(tmpInt>=2)
			if(PlayerPrefs.GetInt("post"+(tmpInt-1).ToString(),4)>3)
				guiTexture.texture=disabledImg;
		}
		// Wipes all saved preferences only when this runs within the first five seconds of play.
		if(transform.name=="Start")
			if(Time.time<5)
				PlayerPrefs.DeleteAll();
	}


	void OnEnable(){
		if(gameObject.name.ToLower()== "soundoffbtn" && AudioListener.volume==1){
			if (somethingToShow)
				somethingToShow.SetActive (true);
			if (somethingToHide)
				somethingToHide.SetActive (false);	
		}
		if(gameObject.name.ToLower()== "soundonbtn" && AudioListener.volume==0){
			if (somethingToShow)
				somethingToShow.SetActive (true);
			if (somethingToHide)
				somethingToHide.SetActive (false);	
		}
	}
	void Update () {
				clicked = false;
				
				// A disabled texture stays at alpha 0.25 even when hovered, and this blocks clicks
				// because they need alpha of exactly 1.
				if (guiTexture.HitTest (new Vector3 (Input.mousePosition.x, Input.mousePosition.y)) && guiTexture.texture != disabledImg) {
						guiTexture.color = new Color (guiTexture.color.r, guiTexture.color.g, guiTexture.color.b, 1);
				} else {
						guiTexture.color = new Color (guiTexture.color.r, guiTexture.color.g, guiTexture.color.b, .25f);
				}
				if (Input.GetMouseButtonDown (0))
						if (guiTexture.color.a == 1) {
								clicked = true;

								string name = gameObject.name.ToLower ();

								if (name == "pawsbtn")
										Time.timeScale = 0;
								else
										if (name == "pelderen")
												Application.OpenURL ("http://www.games-portal.example/");
								else
										if (name == "option")
												Application.OpenURL ("http://www.games-portal.example/");
								else
										if (name == "google-play-logo")
												Application.OpenURL ("https://play.google.com/store/apps/details?id=YOUR_APP_ID");
								else
										if (name == "restart") {
												Application.LoadLevel ("game");
												Time.timeScale = 0;
										}
								else
										if (name == "nextlevel") {
												// Needs the Player found in Start to carry its score
												// into the next level.
												int tmpInt = PlayerPrefs.GetInt ("levelSelect", 1);						
												PlayerPrefs.SetInt ("levelSelect", tmpInt + 1);
												PlayerPrefs.SetInt ("Score", player.guiControl.score);
												Application.LoadLevel ("game");
												Time.timeScale = 0;
								}
								else
										if (name == "backtomenu") {
												Application.LoadLevel ("title");
												Time.timeScale = 1;
								}
								else
										if (name == "continue")
												Time.timeScale = 1;
								else
										if (name == "soundoffbtn")
												AudioListener.volume = 1;
								else
										if (name == "soundonbtn")
												AudioListener.volume = 0;
								else
										if (name == "exitbtn")
												Application.Quit ();


								// Stores the digit from the name as levelSelect before loading the
								// game scene.
								if (gameObject.name.Contains ("level")) {
										int tmpInt = int.Parse (gameObject.name.Substring (5, 1));						
										PlayerPrefs.SetInt ("levelSelect", tmpInt);
										Application.LoadLevel ("game");

								}
								if (somethingToShow)
										somethingToShow.SetActive (true);
								if (somethingToHide)
										somethingToHide.SetActive (false);
				
						}

		}
}
