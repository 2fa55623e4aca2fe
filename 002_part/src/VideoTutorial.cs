/*
 * Shows a tutorial image gallery over the game UI, opened by a help button in the top right
 * corner. OnGUI runs it as a small state machine: incoming is the image growing from its thumbnail
 * into the large view, outgoing is the image shown large, and timing marks the start of a
 * half-second transition (-1 when idle). When a transition ends, the incoming image becomes the
 * outgoing one, and loadWWWMovie is started with that texture's name as the address of a video to
 * play over it. maxRect sizes the large view and LerpRect animates between thumbnail and large
 * rectangles.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class TutorialImages : MonoBehaviour {
	private bool inited = false;
	List<Texture2D> tList = new List<Texture2D>();
	private int incoming = -1;
	private int outgoing = -1;
	private float timing = -1;
	private float tScale = 60.0F;
	private Rect fullRect = new Rect();
	private bool sawAllImages = false;
	private GUISkin blankSkin;
	private string tLevelID = "GENERAL";
	private bool Open = false;
	private Vector2 scrollPos = new Vector2(0,0);
	public GUIStyle helpButton;
	private Color glowColor;
	private bool displayVideo = false;
	private Texture buttonback;
	private Texture2D blackBox;
	public MovieTexture movieTexture = null;
	public WWW www = null;
	public AudioClip wwwaudio = null;
	
	// Use this for initialization
	void Start () {
		// Labels are drawn with this skin, white and centered; the glow color is set here but not
		// read in this class.
		blankSkin = new GUISkin();
		blankSkin.label.normal.textColor = Color.white;
		blankSkin.label.alignment = TextAnchor.MiddleCenter;
		buttonback = Resources.Load("images/blankButton") as Texture;
		
		glowColor = new Color(0.2F, 0.4F, 0.8F);
		// A 2x2 black texture, stretched over the whole screen at 70% alpha behind the large
		// image, dims the game.
		blackBox = new Texture2D(2,2);
		Color[] colors = new Color[4];
		for(int i=0; i<4; i++) colors[i] = Color.black;
		blackBox.SetPixels(colors);
		blackBox.Apply(false);

		Open = false;
	}
	
	void OnGUI () {
		float py=0;
		float px=0;
		Texture2D image = null;
		float gauge = 1;
		Rect rect = new Rect();
		Rect mRect = new Rect();
		
		float tOffset = 55;
		GUI.depth = -100;
		
		GUI.skin = blankSkin;
		
		// Setup waits for the first OnGUI; a factory name containing TUTORIAL picks that image
		// set, any other name or no factory picks GENERAL. Setting incoming to 0 with a fresh
		// timing makes the first image animate in once the gallery is opened.
		if(!inited) {
			if(RoomInstance._instance.currFactory!=null) {
				inited = true;
				tLevelID = RoomInstance._instance.currFactory.myName.ToUpper();
				
				if(tLevelID.IndexOf("TUTORIAL")>-1) Open = false;
				else tLevelID = "GENERAL";
				
				if(tLevelID == string.Empty) tLevelID = "TUTORIAL 1";
				tList = GameMaster.getTutorialImages(tLevelID);
			} else {
				inited = true;
				tLevelID = "GENERAL";
				tList = GameMaster.getTutorialImages(tLevelID);
				print(tLevelID+"  "+tList.Count);
			}

			sawAllImages = false;
			timing = Time.time;
			movieTexture = null;
			incoming = 0;
		} else if(tList.Count>0) {
			if(Open) {
				if(outgoing>-1) {
					Color dCol = GUI.color;
					dCol.a = 0.7F;
					GUI.color = dCol;
					GUI.DrawTexture(new Rect(0,0,Screen.width, Screen.height), blackBox);
					
					dCol = GUI.color;
					dCol.a = 1;
					GUI.color = dCol;
				}
				if(timing>-1) {
					// The factor 2 makes the transition last half a second: 0.25 s after timing,
					// gauge is 0.5; past 0.5 s it is clamped to 1 and the transition ends.
					gauge = (Time.time - timing) * 2;
					if(gauge > 1) {
						gauge = 1;
						timing = -1;
						outgoing = incoming;
						incoming = -1;
						if (outgoing != -1) {
							if(tList[outgoing].name != string.Empty) StartCoroutine(loadWWWMovie(tList[outgoing].name));
						}
					}
				}
				
				bool useScrollbar = false;
				// With tScale 60, ten images need 600 px; on a 768 px screen the limit is 568, so
				// a scroll view is used. Inside it coordinates are local, which is why px and
				// tOffset become 0 below.
				if(tList.Count * tScale > Screen.height-200) {
					useScrollbar = true;
					scrollPos = GUI.BeginScrollView(new Rect(Screen.width - 75, 50, 100, Screen.height - 200), scrollPos, new Rect(0, 0, 60, tList.Count * tScale));
				}

				for(int i=0; i<tList.Count; i++) {
					image = tList[i];
					// The incoming and outgoing images are skipped here because they are drawn
					// later, outside the scroll view, at animated positions.
					if(i!=incoming && i!=outgoing) {
						if(useScrollbar) {
							tOffset = 0;
							px = 0;
						} else {
							tOffset = 55;
							px = Screen.width - 75;
						}
						py = tOffset + i*tScale;
						rect = new Rect(px, py, image.width * tScale / image.height, tScale);
						// Thumbnails only work as buttons once the walkthrough has been seen;
						// before that they are just drawn.
						if(sawAllImages) {
							if(GUI.Button(rect, string.Empty)) {
								GameMaster.playSound("detect3");
								timing = Time.time;
								movieTexture = null;
								if(wwwaudio !=null) {
									GameMaster.stopSound();
									wwwaudio = null;
								}
								displayVideo = false;
								// A click during a transition pushes the image that was arriving
								// into outgoing, so it shrinks back while the clicked one grows.
								if(incoming!=-1) outgoing = incoming;
								incoming = i;
							}
						}
						GUI.DrawTexture(rect, image);
					}
				}
				
				if(useScrollbar) GUI.EndScrollView();
				
				if(outgoing>-1) {
					image = tList[outgoing];
					// A Repeat wrap mode resets timing and gauge every frame, so the transition
					// never completes and the image stays at the gauge 0 end of its animation.
					if(image.wrapMode == TextureWrapMode.Repeat) {
						timing = Time.time;
						gauge = 0;
					}
					mRect = maxRect(image);
					fullRect = new Rect(Screen.width - mRect.width - 75, (Screen.height-mRect.height)/2, mRect.width, mRect.height);
				
					py = tOffset + outgoing * tScale;
					px = Screen.width - 75;
					
					// Outside the scroll view the scroll view's top (y = 50) and its scroll offset
					// must be added back to find the thumbnail's screen position.
					if(useScrollbar) py += 50 - scrollPos.y;
					rect = new Rect(px, py, mRect.width * tScale / mRect.height, tScale);
					if(timing>-1) rect = LerpRect(fullRect, rect, gauge);
					else rect = fullRect;
					if(movieTexture!=null) {
						GUI.DrawTexture(new Rect(rect.x-2,rect.y-2,rect.width+4,rect.height+4), image);
						GUI.DrawTexture(rect, movieTexture);
						rect = new Rect(fullRect.x, fullRect.y + fullRect.height +4, 90, 25);
						GUI.DrawTexture(new Rect(rect.x-2,rect.y-2,rect.width+4,rect.height+2), buttonback);
						GUI.Label(rect, "REWIND", blankSkin.label);
						if(GUI.Button(rect, string.Empty)) {
							movieTexture.Stop();
							movieTexture.Play();
							GameMaster.stopSound();
							if(wwwaudio!=null) GameMaster.playSoundClip(wwwaudio);
						}
						// The completion text shows once the movie stops playing; clicking
						// anywhere is then caught by the full-screen button below.
						if(!movieTexture.isPlaying) GUI_tools.GUILabelGlow(new Rect(rect.x + (rect.width)/2 - 75, rect.y + rect.height/2, rect.width, 25), "<size=18>VIDEO COMPLETE</size>\nCLICK ANYWHERE", Color.white);
					} else {
						GUI.DrawTexture(rect, image);
					}
					
					if(tList[outgoing].name != string.Empty && movieTexture==null && www!=null) {
						// Floor of progress times 100 gives a whole percent, e.g. 0.437 shows 43%.
						GUI_tools.GUILabelGlow(new Rect(rect.x, rect.y-25, rect.width, 25), "<size=18>LOADING VIDEO "+Mathf.Floor(www.progress*100)+"%</size>", Color.white);
					}
				}
				
				if(incoming>-1) {
					image = tList[incoming];
					if(image.wrapMode == TextureWrapMode.Repeat) {
						timing = Time.time;
						gauge = 0;
					}
					mRect = maxRect(image);
					fullRect = new Rect(Screen.width - mRect.width - tScale - 5, (Screen.height-mRect.height)/2, mRect.width, mRect.height);
				
					py = tOffset + incoming * tScale;
					px = Screen.width - 75;
					if(useScrollbar) py += 50 - scrollPos.y;
					
					rect = new Rect(px, py, mRect.width * tScale / mRect.height, tScale);
					GUI.DrawTexture(LerpRect(rect, fullRect, gauge), image);
				}
				
				// Other code can read whether an image is shown large.
				GameMaster.tutorialImagesOpen = outgoing>-1;
				if(outgoing>-1) {
					if(timing==-1) {
						rect = new Rect(fullRect.x + (fullRect.width-150)/2, fullRect.y + fullRect.height +4, 150, 25);
						GUI.DrawTexture(new Rect(rect.x-2,rect.y-2,rect.width+4,rect.height+2), buttonback);
						// CLOSE starts a transition with no incoming image, so the large image
						// shrinks back and, when it ends, outgoing becomes -1.
						GUI.Label(rect, sawAllImages ? "CLOSE" : "CLOSE TUTORIAL", blankSkin.label);
						if(GUI.Button(rect, string.Empty)) {
							GameMaster.playSound("Null-Placement");
							movieTexture = null;
							if(wwwaudio !=null) {
								GameMaster.stopSound();
								wwwaudio = null;
							}
							displayVideo = false;
							timing = Time.time;
							sawAllImages = true;
						}
					}
					// A screen-sized empty button catches any other click: during the first
					// walkthrough it advances to the next image, and past the last one it marks
					// all as seen so the view closes; afterwards a click just closes the view.
					if(GUI.Button(new Rect(0,0,Screen.width, Screen.height), string.Empty)) {
						GameMaster.playSound("detect3");
						movieTexture = null;
						if(wwwaudio !=null) {
							GameMaster.stopSound();
							wwwaudio = null;
						}
						displayVideo = false;
						timing = Time.time;
						if(!sawAllImages) {
							if(outgoing < tList.Count-1) incoming = outgoing + 1;
							else sawAllImages = true;
						}
					}
				}
			}
			
			//force the tutorial button to the top right corner
			py = 0;
			px = Screen.width - 75;
			
			//button size
			rect = new Rect(px, py, 75, 50);
			
			//force the button to appear onscreen if the player is in the tutorial
			if(GameMaster.isTutorial && GameMaster.tutorialStep == 10) {
				GameMaster.tutorialTarget = rect;
				GameMaster.tutorialText = "View help graphics";
				}

			//opens up the help screens
			if(GUI.Button(rect, new GUIContent(string.Empty, "View help graphics"), helpButton)) {
				
				//if the player is in the tutorial
				if(GameMaster.isTutorial && GameMaster.tutorialStep == 10) {
					GameMaster.isTutorial = false;
					GameMaster.tutorialStep = -100;
					GameMaster.tutorialTarget.x = -1000;
					sawAllImages = false;
					timing = Time.time;
					incoming = 0;
					
					//opens help screens up automatically
					Open = true;
				}
				
		        else {
		        	// Outside the tutorial the button toggles the gallery in browse mode, with
		        	// nothing shown large.
		        	sawAllImages = true;
					timing = -1;
					incoming = -1;
					Open = !Open;
		        }
		        
		        GameMaster.playSound("RobotSpawn");
		        outgoing = -1;
		        scrollPos = new Vector2(0,0);
			}
		}
		GUI_tools.ToolTips();
	}
	
	/// <summary>
	/// Each component is interpolated separately; halfway (gauge 0.5) between x 0 and 100 gives x
	/// 50, and gauge outside 0 to 1 is clamped by Mathf.Lerp.
	/// </summary>
	Rect LerpRect(Rect aRect, Rect bRect, float gauge) {
		float lerpx = Mathf.Lerp(aRect.x, bRect.x, gauge);
		float lerpy = Mathf.Lerp(aRect.y, bRect.y, gauge);
		float lerpw = Mathf.Lerp(aRect.width, bRect.width, gauge);
		float lerph = Mathf.Lerp(aRect.height, bRect.height, gauge);
		return new Rect(lerpx, lerpy, lerpw, lerph);
	}
	
	IEnumerator loadWWWMovie(string movieURL) {
        Debug.Log("LOADMOVIE URL["+movieURL+"]");
        // Storing the request in www lets OnGUI show download progress and lets the check below
        // tell whether a later request replaced this one.
        WWW request = www = new WWW(movieURL);
        displayVideo = true;
        // Polls every 0.1 s until the movie can play, then until the whole download is finished.
        while(!request.movie.isReadyToPlay) {
			yield return new WaitForSeconds(0.1F);
		}
        while(!request.isDone) {
			yield return new WaitForSeconds(0.1F);
		}
		// Closing or clicking during loading clears displayVideo, and a later request replaces
		// this one in www, so the movie is then not shown.
		if(displayVideo==true && www==request) {
			wwwaudio = request.GetAudioClip(true,true);
			// If the audio clip is not ready this waits a single frame, then plays it either way.
			if (!wwwaudio.isReadyToPlay)
	        {
		        yield return null;
            }
			GameMaster.playSoundClip(wwwaudio);
			movieTexture = request.movie;
			movieTexture.Play();
		}
	}
	
	/// <summary>
	/// Bounds are at least 700x460, or the screen minus 200 px wide and 90 px high; smaller images
	/// keep their size.
	/// </summary>
	Rect maxRect(Texture2D image) {
		Rect mRect = new Rect(0,0,image.width, image.height);
		float scale;
		
		float maxX = Mathf.Max(700, Screen.width-200);
		float maxY = Mathf.Max(460, Screen.height-90);
		
		if(mRect.width > maxX || mRect.height > maxY) {
			// The bounds are narrowed to a 700:460 shape, then the image is fitted inside them. On
			// a 1280x720 screen the bounds are 1080x630, narrowed to about 958.7x630; a 1920x1080
			// image is wider than that shape, so scale is 958.7/1920 and it becomes about
			// 958.7x539.3.
			if(maxX/maxY > 700.0F/460) {
				maxX = maxY * 700/460;
			}
			else {
				maxY = maxX * 460/700;
			}
			
			if(mRect.width / mRect.height > maxX/maxY) 	scale = maxX / mRect.width;
			else scale = maxY / mRect.height;			
			mRect.width = mRect.width * scale;
			mRect.height = mRect.height * scale;
		}
		return mRect;
	}
}

[System.Serializable]
public class crap : MonoBehaviour {
}
