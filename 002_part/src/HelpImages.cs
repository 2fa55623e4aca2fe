/*
 * Shows a tutorial slideshow: a column of thumbnails at the right edge, one of which at a time
 * grows into a centred full-size view over a dimmed screen, with an optional video streamed from
 * the texture's name. OnGUI drives it all each frame from shared state: incoming is the image
 * growing out of its thumbnail, outgoing the one on full view, and timing the start of the
 * half-second animation, or -1 when idle. When a grow ends, incoming becomes outgoing and
 * loadWWWMovie starts. The first pass steps through the images in order; once sawAllImages is set,
 * thumbnails become clickable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class HelpImages : MonoBehaviour {
	/// <summary>
	/// Clearing this makes the next OnGUI reload the image list for GlobalData.CurrentScreen.
	/// </summary>
	public bool inited;

	private List<Texture2D> tList = new List<Texture2D>();

	/// <summary>
	/// Index in tList of the image growing from its thumbnail, or -1.
	/// </summary>
	private int incoming = -1;

	/// <summary>
	/// Index of the image on full view, or -1; while it is above -1 the screen is dimmed and the
	/// close buttons are drawn.
	/// </summary>
	private int outgoing = -1;

	/// <summary>
	/// Time.time when the current grow began, or -1 when no animation is running.
	/// </summary>
	private float timing = -1;

	/// <summary>
	/// Thumbnail height and vertical spacing in pixels; thumbnail width follows each image's aspect
	/// ratio.
	/// </summary>
	private float tScale = 60f;

	private Rect fullRect;

	/// <summary>
	/// While false the images are a first walk-through: thumbnails don't respond, a click anywhere
	/// advances, and the button reads SKIP.
	/// </summary>
	private bool sawAllImages;

	private GUISkin blankSkin;

	private string tLevelID = "GENERALHELP";

	private string tHelpDefaultID = "GENERALHELP";

	private bool Open;

	private Vector2 scrollPos = new Vector2(0f, 0f);

	public GUIStyle helpButton;

	private Color glowColor;

	/// <summary>
	/// Cleared whenever the view changes, so a movie that finishes loading afterwards is not
	/// played.
	/// </summary>
	private bool displayVideo;

	private Texture buttonback;

	private Texture2D blackBox;

	public MovieTexture movieTexture;

	/// <summary>
	/// The latest movie request; its progress feeds the loading label, and loadWWWMovie compares
	/// against it to drop older requests.
	/// </summary>
	public WWW www;


	public void Start() {
		blankSkin = new GUISkin();
		blankSkin.label.normal.textColor = Color.white;
		blankSkin.label.alignment = TextAnchor.MiddleCenter;
		buttonback = Resources.Load("images/blankButton") as Texture;

		glowColor = new Color(.2f, .4f, .8f);
		// A 2x2 all-black texture, stretched over the whole screen at 70% alpha behind a full
		// view.
		blackBox = new Texture2D(2, 2);
		Color[] colors;
		colors = new Color[4];
		for (int i = 0; i < 4; i++) {
			colors[i] = Color.black;
		}
		blackBox.SetPixels(colors);
		blackBox.Apply(false);

		print("[HelpImages. Start: Open=" + Open);
	}

	public void OnGUI() {
		if (!GlobalData.databaseInitReadDone) {
			return;
		}

		// The first-time overview forces the panel open with its own image list and starts the
		// first image growing.
		if (GameMaster.showFirstTimeOverview && !Open) {

			Open = true;
			inited = true;
			tLevelID = "missionselectionfirsttime";
			print(">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>HelpImages calling GameMaster.getTutorialImages( " + tLevelID + " )");
			tList = GameMaster.getTutorialImages(tLevelID);
			sawAllImages = false;
			timing = Time.time;
			movieTexture = null;
			incoming = 0;
		}

		// Once that overview has been seen through, the global flags are cleared and the panel
		// closes.
		if (GameMaster.showFirstTimeOverview && Open && sawAllImages) {
			GameMaster.showFirstTimeOverview = false;
			GameMaster.sawFirstTimeOverview = true;
			GameMaster.tutorialImagesOpen = false;
			Open = false;
		}
		float tx = 0;
		float ty = 0;
		float topBuffer = 55;
		float grow = 1;
		Rect drawRect = new Rect();
		Rect thumbRect = new Rect();
		Texture2D image = null;
		GUI.depth = -100;
		GUI.skin = blankSkin;
		// Loads the images for the current screen and queues the first to grow in; nothing of it
		// is drawn until Open is set.
		if (!inited) {
			inited = true;
			sawAllImages = false;
			tLevelID = GlobalData.CurrentScreen;
			print("HELPIMAGES: GlobalData.CurrentScreen=" + GlobalData.CurrentScreen);
			tList = GameMaster.getTutorialImages(tLevelID);
			print("HELPIMAGES:" + tLevelID + "  " + tList.Count);
			timing = Time.time;
			movieTexture = null;
			incoming = 0;
		} else if (tList.Count > 0) {
			if (Open) {
				if (outgoing > -1) {
					Color dimmed = GUI.color;
					dimmed.a = 0.7f;
					GUI.color = dimmed;
					GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), blackBox, ScaleMode.StretchToFill, true);
					Color restored = GUI.color;
					restored.a = 1;
					GUI.color = restored;
				}
				if (timing > -1) {
					// The grow animation lasts half a second: grow goes from 0 to 1 at twice the
					// elapsed time.
					grow = (Time.time - timing) * 2; //How long we're spending on the larger image
					if (grow > 1) {
						grow = 1;
						timing = -1;
						// If nothing was incoming, outgoing becomes -1 and the full view closes;
						// this is how CLOSE and the last click shut it.
						outgoing = incoming;
						incoming = -1;
						if (outgoing != -1 && tList[outgoing].name != String.Empty) {
							// The texture's name is used as the movie URL.
							StartCoroutine(loadWWWMovie(tList[outgoing].name));
						}
					}
				}
				bool needScroll = false;
				// Example: 12 thumbnails need 720 pixels, more than 600 on an 800-pixel-high
				// screen, so they go in a scroll view.
				if (tList.Count * tScale > Screen.height - 200) {
					needScroll = true;
					scrollPos = GUI.BeginScrollView(new Rect(Screen.width - 75, 50, 100, Screen.height - 200), scrollPos, new Rect(0, 0, 60, tList.Count * tScale));
				}

				for (int i = 0; i < tList.Count; i++) {
					image = tList[i];
					if (i != incoming && i != outgoing) {
						if (needScroll) { //setting for scroll window
							topBuffer = 0;
							tx = 0;
						} else {
							topBuffer = 55;
							tx = Screen.width - 75;
						}
						ty = ((topBuffer) + (i * tScale));
						drawRect = new Rect(tx, ty, image.width * tScale / image.height, tScale); //True Measurement

						// A click during an animation pushes the still-growing image to outgoing
						// before the clicked one starts.
						if (sawAllImages == true && GUI.Button(drawRect, "")) {
							GameMaster.playSound("RobotSpawn");
							timing = Time.time;
							movieTexture = null;
							displayVideo = false;
							if (incoming != -1) outgoing = incoming;
							incoming = i;
						}
						GUI.DrawTexture(drawRect, image);
					}
				}
				if (needScroll) GUI.EndScrollView();
				if (outgoing > -1) {
					image = tList[outgoing];
					if (image.wrapMode == TextureWrapMode.Repeat) {
						timing = Time.time;
						grow = 0;
					}
					fullRect = maxRect(image);
					fullRect = new Rect((Screen.width - fullRect.width) / 2, (Screen.height - fullRect.height) / 2, fullRect.width, fullRect.height);
					ty = topBuffer + outgoing * tScale;
					tx = Screen.width - 75;
					// In scroll mode thumbnail positions are in scroll space, so the view's top
					// and scroll offset are applied to move between thumbnail and full-screen
					// positions.
					if (needScroll) ty += 50 - scrollPos.y;
					drawRect = new Rect(tx, ty, fullRect.width * tScale / fullRect.height, tScale);
					// While a new image grows, the old one shrinks from full size back toward its
					// own thumbnail.
					if (timing > -1) drawRect = LerpRect(fullRect, drawRect, grow);
					else drawRect = fullRect;

					if (movieTexture != null) {
						// The still image is drawn one pixel larger behind the movie as a border.
						GUI.DrawTexture(new Rect(drawRect.x - 1, drawRect.y - 1, drawRect.width + 2, drawRect.height + 2), image);
						GUI.DrawTexture(drawRect, movieTexture);

						drawRect = new Rect(fullRect.x, fullRect.y + fullRect.height + 4, 90, 25);
						GUI.DrawTexture(new Rect(drawRect.x - 2, drawRect.y - 2, drawRect.width + 4, drawRect.height + 2), buttonback);
						GUI.Label(drawRect, "REWIND", blankSkin.label);
						if (GUI.Button(drawRect, "")) {
							movieTexture.Stop();
							movieTexture.Play();
						}
					} else GUI.DrawTexture(drawRect, image);

					// Shown while a request exists but its movie has not been assigned yet.
					if (tList[outgoing].name != String.Empty && movieTexture == null && www != null) {
						GUI_tools.GUILabelGlow(new Rect(drawRect.x, drawRect.y - 25, drawRect.width, 25), "<size=18>LOADING VIDEO " + Mathf.Floor(www.progress * 100) + "%</size>", Color.white);
					}
				}
				if (incoming > -1) {
					image = tList[incoming];
					if (image.wrapMode == TextureWrapMode.Repeat) {
						timing = Time.time;
						grow = 0;
					}
					fullRect = maxRect(image);
					fullRect = new Rect((Screen.width - fullRect.width) / 2, (Screen.height - fullRect.height) / 2, fullRect.width, fullRect.height);

					ty = topBuffer + incoming * tScale;
					tx = Screen.width - 75;
					if (needScroll) ty += 50 - scrollPos.y;
					thumbRect = new Rect(tx, ty, fullRect.width * tScale / fullRect.height, tScale);
					GUI.DrawTexture(LerpRect(thumbRect, fullRect, grow), image);
				}
				GameMaster.tutorialImagesOpen = outgoing > -1;
				if (outgoing > -1) {
					if (timing == -1) {
						drawRect = new Rect(fullRect.x + (fullRect.width - 150) / 2, fullRect.y + fullRect.height + 4, 150, 25);

						GUI.DrawTexture(new Rect(drawRect.x - 2, drawRect.y - 2, drawRect.width + 4, drawRect.height + 2), buttonback);
						GUI.Label(drawRect, (!sawAllImages ? "SKIP" : "CLOSE"), blankSkin.label);
						if (GUI.Button(drawRect, "")) {
							GameMaster.playSound("Null-Placement");
							movieTexture = null;
							displayVideo = false;
							timing = Time.time;
							sawAllImages = true;

						}
					}

					// A click anywhere else advances the walk-through, or marks all seen after the
					// last image; afterwards it only starts the timer with nothing incoming, so
					// the view shrinks away.
					if (GUI.Button(new Rect(0, 0, Screen.width, Screen.height), "")) {
						GameMaster.playSound("RobotSpawn");

						movieTexture = null;
						displayVideo = false;
						timing = Time.time;
						if (sawAllImages == false) {
							if (outgoing < tList.Count - 1) incoming = outgoing + 1;
							else sawAllImages = true;
						}
					}
				}
			}
			ty = 0;
			tx = Screen.width - 75;
			drawRect = new Rect(tx, ty, 75, 50);
			// This button is only reachable while tList has images.
			if (GUI.Button(drawRect, new GUIContent("", "View help graphics"), helpButton)) {
				HelpButtonPressed();
			}
		}

		GUI_tools.ToolTips();

	}

	// The time bar's View help graphics icon sends this to the Main Camera; the help button calls it too.
	public void HelpButtonPressed() {
				// Also marks all images seen and clears any animation and full view, so the panel
				// reopens as a plain clickable thumbnail column.
				sawAllImages = true;
				timing = -1;
				incoming = -1;
				print("HELPIMAGES help button clicked 2");
				Open = !Open;
				GameMaster.playSound("RobotSpawn");

				outgoing = -1;

				scrollPos = new Vector2(0, 0);
	}

	/// <summary>
	/// Mathf.Lerp clamps gauge to 0..1, so 0 gives aRect and 1 gives bRect.
	/// </summary>
	private Rect LerpRect(Rect aRect, Rect bRect, float gauge) {
		float xGauge = Mathf.Lerp(aRect.x, bRect.x, gauge);
		float yGauge = Mathf.Lerp(aRect.y, bRect.y, gauge);
		float wGauge = Mathf.Lerp(aRect.width, bRect.width, gauge);
		float hGauge = Mathf.Lerp(aRect.height, bRect.height, gauge);
		return new Rect(xGauge, yGauge, wGauge, hGauge);
	}
	private IEnumerator loadWWWMovie(string movieURL) {
		Debug.Log("LOADMOVIE URL[" + movieURL + "]");
		WWW request = www = new WWW(movieURL);
		displayVideo = true;
		// Polls every tenth of a second until the movie can play and the download is done.
		while (!request.movie.isReadyToPlay) {
			yield return new WaitForSeconds(0.1f);
		}
		while (!request.isDone) yield return new WaitForSeconds(0.1f);
		//We are in the middle of some other call if displayvideo gets set to false, and a later
		//request replaces this one in www
		if (displayVideo == true && www == request) { //Don't draw the video if we've stopped it!
			AudioClip audio = request.GetAudioClip(true, true);
			if (!audio.isReadyToPlay) yield return null;
			GameMaster.playSoundClip(audio);
			movieTexture = request.movie; //Cool async loading! :D w00t.
			movieTexture.Play();
		}

	}
	private Rect maxRect(Texture2D image) {
		Rect fitted = new Rect(0, 0, image.width, image.height);
		float scale;
		// Example: on 1280x800 the limits are 1080x710, trimmed to 1080x709.7 for the 700:460
		// shape; a 1400x700 image scales by 1080/1400 to 1080x540.
		float maxW = Mathf.Max(700, Screen.width - 200);
		float maxH = Mathf.Max(460, Screen.height - 90);
		if (fitted.width > maxW || fitted.height > maxH) {
			float limitAspect = maxW / maxH;
			float targetAspect = 700f / 460f;

			if (limitAspect > targetAspect) maxW = maxH * 700f / 460f; //700 was the img width
			else maxH = maxW * 460f / 700f;

			// A wider image is scaled by width, a taller one by height. Images already inside the
			// limits keep their own size.
			if (fitted.width / fitted.height > maxW / maxH) scale = maxW / fitted.width;
			else scale = maxH / fitted.height;
			fitted.width *= scale;
			fitted.height *= scale;
		}
		return fitted;
	}
}
