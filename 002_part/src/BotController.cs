/*
 * Drives one bot through its life in a Unity scene: a timed drop onto the terrain, steered walking
 * to a destination, a five-second work phase, drifting back when pushed off its spot, selection by
 * mouse click, and flying away. autoFall starts the DropObject coroutine, which steers the descent
 * and, on landing, sets the bot traveling; Update then steers each frame and handles arrival, tilt
 * correction and clicks. setDestination, goToLocation and StopTraveling start or end travel.
 * Static fields are shared by every bot: botsInMotion counts bots currently traveling, and
 * IsDragging is derived from it as bots stop.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class BotController : MonoBehaviour
{
    public float spring = 50.0f;
    public float damper = 5.0f;
    public float drag = 10.0f;
    public float angularDrag = 5.0f;
    public float distance = 0.2f;
    public bool attachToCenterOfMass = false;

    /// <summary>
    /// Used as a layer mask for every terrain raycast; 256 is 1 &lt;&lt; 8, so those rays only hit
    /// objects on layer 8.
    /// </summary>
    private int terrainLayer = 256;
    private SpringJoint springJoint;
    public static Rigidbody focusedObject;
    public static Vector3 dropVelocity = new  Vector3 (0,-3,0);
    public static float lastSelection;
    public static bool IsDragging;
    /// <summary>
    /// Each bot adds one when it starts traveling and removes one when it stops, so the count must
    /// stay paired with the traveling flag.
    /// </summary>
    public static int botsInMotion;
    bool isHovering;
    public bool isFalling;
    public string NodeText = string.Empty;
    public int ID;
    GUIStyle blankStyle;
    public Vector3 destination;
    public Vector3 lastDestination;
    public bool traveling;
    /// <summary>
    /// -1 means the bot has not yet come within connectionDistance of its destination; otherwise it
    /// holds the time it first did.
    /// </summary>
    public float arrivalTime = -1;
    Vector3 down = Vector3.down * 0.6f;
    public static Texture[] splatTexture;
    /// <summary>
    /// Zero means not working; otherwise it is the Time.time at which the work phase ends and the
    /// idle animation may start.
    /// </summary>
    public float processing = 0;
    Transform delivering;
    public float energy = 100;
    public int botType;
    public int missingLinks = 0;
    public bool lastBot;
    /// <summary>
    /// Radius within which a traveling bot counts as arrived, and beyond which an idle bot walks
    /// back to lastDestination.
    /// </summary>
    float connectionDistance = 1.75f;
    Camera mainCamera;
    public GameObject workSmoke;
    public GameObject thinker;
    public bool onTheSurface;
    Transform passedInTransform;
    bool notUsingMouse;
    public bool InSynergy;
    public bool flyingAway;
    public bool isThinker;
    public string pointValue = string.Empty;
    /// <summary>
    /// -1 means no proxy, in which case a bot that flies away is destroyed instead of being
    /// reported to RoomInstance.flewAway.
    /// </summary>
    public long proxyID = -1;
    
    

    /// <summary>
    /// Unless the object is named exactly "Node", the ID is parsed from the name's characters after
    /// the first five, so a tail of "12" gives ID 12; a shorter name or a non-numeric tail throws.
    /// The cursor texture is loaded once into the static array and shared by all bots.
    /// </summary>
    public virtual void Init()
    {   
        if(name != "Node")
            ID = System.Int32.Parse(name.Substring(5, name.Length-5));
        blankStyle = new GUIStyle();
        blankStyle.alignment = TextAnchor.MiddleCenter;
        transform.FindChild ("robot").animation.Play("sleep");
        RoomInstance.shadowChildren(transform, false);
        rigidbody.collider.enabled = false;
        if(splatTexture == null)
        {
            Object tempObject = Resources.Load("cursors/Cursor2_Node");
            splatTexture =new Texture[] { tempObject as Texture};

        }
    }

    /// <summary>
    /// Adds or removes a child named "Brain"; the isThinker flag keeps a second brain from being
    /// created and skips removal when none exists.
    /// </summary>
    public virtual void MakeThinker(bool tBrain)
    {
        GameObject newThinker;
        if(tBrain)
        {
            if(!isThinker)
            {
                isThinker = true;
                newThinker = (GameObject)Instantiate(thinker, transform.position, Quaternion.identity);
                newThinker.transform.name = "Brain";
                newThinker.transform.parent = transform;
            }
        }
        else
        {
            if(isThinker)
            {
                isThinker = false;
                Transform oldThinker = transform.FindChild("Brain");
                Destroy(oldThinker.gameObject);
            }
        }
    }

    /// <summary>
    /// Refills energy and, only if the bot is walking, restarts the walk animation.
    /// </summary>
    public virtual void Powerup()
    {
        energy = 100;
        if(traveling)
        {
            transform.FindChild ("robot").animation.Stop();
            transform.FindChild ("robot").animation.Play("walk");
        }
    }

    /// <summary>
    /// Places the bot 33 units above the hit point (35 up, then 2 down), enables its collider and
    /// gives it the downward drop velocity. The destination is set 1 unit above the hit point, and
    /// notUsingMouse makes DropObject land on the passed-in transform instead of the cursor's
    /// target.
    /// </summary>
    public virtual void autoFall(Transform t, Vector3 hitPoint)
    {
        notUsingMouse = true;
        passedInTransform = t;
        transform.position = hitPoint + new Vector3 (0, 35, 0);
        this.rigidbody.velocity = new  Vector3 (0,0,0);
        rigidbody.collider.enabled=true;
        this.transform.position+= new Vector3 (0,-2,0);
        isFalling=true;
        isHovering = false;
        destination = hitPoint + new Vector3 (0,1,0);
        lastDestination = destination;
        RoomInstance.shadowChildren(transform, true);
        this.rigidbody.velocity = dropVelocity;
        

        StartCoroutine ("DropObject", Time.time + 0.5f);
    }

    public virtual void Update ()
    {
        Vector3 noname;
        // A flying bot turns to a fixed rotation and gains 500 units per second of upward speed
        // each second; once above height 30 its physics components are removed and it is either
        // reported by position and proxy or destroyed.
        if (flyingAway)
        {
            Quaternion rotation = transform.rotation;
            rotation.eulerAngles = Vector3.up;
            transform.rotation = rotation;
            Vector3 velocity = this.rigidbody.velocity;
            velocity.y += 500 * Time.deltaTime;
            this.rigidbody.velocity = velocity;
            if (this.transform.position.y <= 30)
                return;
            noname = this.transform.position;
            removeColliders(this.transform);
            if (proxyID != -1)
            {
                RoomInstance.flewAway(this.gameObject, ID, noname, proxyID);
            }
            else
            {
                Destroy(this.gameObject);
            }
            flyingAway = false;
        }
        else
        {
            mainCamera = FindCamera();
            RaycastHit hit = new  RaycastHit ();
            // While hovering with nothing selected, the bot follows the mouse over the terrain at
            // RoomInstance.actualdDist height and is held still.
            if(isHovering && RoomInstance.currentSelection == null)
            {
                if(Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 500, terrainLayer) && hit.transform.name == "Plane")
                {
                    transform.position = hit.point + new Vector3 (0, RoomInstance.actualdDist, 0);

                }
                rigidbody.velocity = new  Vector3 (0, 0, 0);
            }
            if (processing > 0)
            {
                // After the five-second work phase the animation stops; idle only plays above
                // quality level 1.
                if (Time.time > processing)
                {
                    processing = 0;
                    transform.FindChild ("robot").animation.Stop();
                    if (QualitySettings.GetQualityLevel() > 1)
                        transform.FindChild ("robot").animation.Play("idle");
                }
            }
            noname = transform.eulerAngles;
            if (traveling == true)
            {
                float dist = Vector3.Distance(transform.position, destination);
                // Steering continues while the bot is farther than 1.75 units or less than one
                // second has passed since it first came that close, so it settles instead of
                // stopping on entry.
                if (dist > connectionDistance || Time.time - arrivalTime < 1)
                {
                    if (dist < connectionDistance && arrivalTime == -1)
                        arrivalTime = Time.time;
                    Physics.Raycast(destination, Vector3.down, out hit, 100, terrainLayer);
                    var target = destination; //target is our target point (Vector3)
                    target.y = transform.position.y;               //keep our rotation angle only on the xz axes
                    // Uses the terrain normal under the destination as the up vector, while the
                    // target's height is matched to the bot so it only turns about the vertical.
                    transform.LookAt(target, hit.normal);
                    var newForce = destination - transform.position;
                    // Before arrival the velocity is set to 16 units per second toward the
                    // destination; after arrival it is halfway between the current velocity and
                    // that, e.g. a current speed of 4 on the same heading gives 10.
                    if (arrivalTime != -1)
                        newForce = Vector3.Lerp(this.rigidbody.velocity,newForce.normalized*16, 0.5f);
                    else
                        newForce = newForce.normalized * 16;
                    this.rigidbody.velocity = newForce;
                }
                else
                {
                    arrivalTime = -1;
                    // On arrival a delivery target fades, optionally gets smoke, and is destroyed
                    // after 1.5 seconds.
                    if (delivering != null)
                    {
                        delivering.SendMessage("Fade");
                        if (QualitySettings.GetQualityLevel() > 1)
                            Instantiate(workSmoke, delivering.transform.position + new Vector3 (0, 1, 0), Quaternion.identity);
                        Destroy(delivering.gameObject, 1.5f);
                        delivering = null;
                    }
                    this.rigidbody.velocity = new  Vector3 (0, 0, 0);
                    traveling = false;
                    isHovering = false;
                    isFalling = false;
                    processing = Time.time + 5;
                    // IsDragging stays true while other bots are still in motion after this one
                    // stops, and goes false as the last moving bot stops.
                    IsDragging = --botsInMotion > 0;
                    this.rigidbody.velocity = new  Vector3 (0, 0, 0);
                    this.rigidbody.angularVelocity = new  Vector3 (0, 0, 0);
                    transform.FindChild ("robot").animation.CrossFade("work", 0.2f);
                    // High drag keeps the bot from sliding while it works; setDestination lowers
                    // it to 1 for travel.
                    this.rigidbody.drag = 20;
                }
            }
            else
            {
                if ((isFalling==false) && (isHovering==false))
                {
                    // An idle, landed bot that has been pushed more than 1.75 units from its spot
                    // picks a point one unit from lastDestination in a random direction and walks
                    // there.
                    if (Vector3.Distance(lastDestination, transform.position) > connectionDistance)
                    {
                        Vector3 walkBack = lastDestination;
                        float ranAng = Random.Range(-180.0f,180.0f);
                        walkBack.x += Mathf.Cos(ranAng);
                        walkBack.z += Mathf.Sin(ranAng);
                        setDestination(walkBack);
                    }
                }
            }
            // Euler angles come back in 0..360, so they are mapped to -180..180, e.g. 350 becomes
            // -10, before the tilt test.
            if (noname.x > 180)
            {
                noname.x -= 360;
            }
            if (noname.z > 180)
            {
                noname.z -= 360;
            }
            if (Mathf.Abs(noname.x) <= 45 && Mathf.Abs(noname.z) <= 45)
                ;
            else
            {
                // When pitch or roll exceeds 45 degrees, the rotation moves 10 percent of the way
                // back to upright each frame.
                transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.identity, 0.1f);
            }
            if (Input.GetMouseButtonDown(0) == false)
                return;
            // Mouse y counts from the bottom, so Screen.height minus y is the distance from the
            // top; clicks in the top 105 pixels left of x 820, or in the left 220 pixels above
            // RoomInstance.listBottom, are ignored.
            if (Screen.height - Input.mousePosition.y < 105)
                if (Input.mousePosition.x < 820)
                    return;
            if (Input.mousePosition.x < 220)
                if(Screen.height - Input.mousePosition.y < RoomInstance.listBottom)
                    return;
            if (Physics.Raycast(mainCamera.ScreenPointToRay(Input.mousePosition), out hit, 1000) == false)
                return;
            // Clicks on non-physics objects, kinematic bodies or other bots only record the
            // selection time.
            if ((!hit.rigidbody) || hit.rigidbody.isKinematic)
                lastSelection = Time.time;
            else if (hit.rigidbody != this.rigidbody)
                lastSelection = Time.time;
            else
            {
                // Only in game modes above zero: clicking the selected bot deselects it, in
                // synergy mode the bot is selected and toggled only when its type matches the
                // synergy node type, and otherwise it becomes the selection.
                if (RoomInstance._instance.gameMode > 0)
                    if (RoomInstance.currentSelection == this.transform)
                    {
                    RoomInstance.selectedID = -1;
                    RoomInstance.currentSelection = null;
                    RoomInstance._instance.clearLines();
                    }
                    else if (RoomInstance._instance.SynergyMode)
                    {
                        if (((RoomInstance.SynergyNodeType() == 0) && (botType == 0)) || ((RoomInstance.SynergyNodeType() == 1) && (botType == 1)))
                        {
                            focusedObject = hit.rigidbody;
                            RoomInstance._instance.clearLines();
                            RoomInstance.currentSelection = focusedObject.transform;
                            InSynergy = RoomInstance._instance.ToggleSynergy(ID);
                            RoomInstance.selectedID = ID;
                        }
                    }
                    else
                    {
                        focusedObject = hit.rigidbody;
                        RoomInstance._instance.clearLines();
                        RoomInstance.currentSelection = focusedObject.transform;
                        RoomInstance.selectedID = ID;
                    }
                // Runs for any click on this bot, whatever the game mode: the quaternion's x and z
                // parts are cleared to stand it upright.
                Quaternion uprightRotation = this.rigidbody.rotation;
                uprightRotation[0] = 0;
                uprightRotation[2] = 0;
                this.rigidbody.rotation = uprightRotation;
            }
        }
    }

    public virtual void RemoveSynergyFlag()
    {
        InSynergy = false;
    }

    /// <summary>
    /// Removes the Rigidbody and Collider components from the given transform, doing nothing for
    /// null.
    /// </summary>
    public virtual void removeColliders(Transform onWho)
    {
        if (onWho == null) return;
        Rigidbody rigidbody = onWho.rigidbody;
        if (rigidbody)
        {
            Destroy(rigidbody);
        }
        Collider collider = onWho.collider;
        if (collider)
        {
            Destroy(collider);
        }
    }

    /// <summary>
    /// Picks a landing target: the cursor's object if its name starts with "R", replaced by the
    /// passed-in transform when the drop came from autoFall; the target loses its physics
    /// components.
    /// </summary>
    public virtual  IEnumerator  DropObject(float minTime)
    {
        Transform landingTarget =  null ;
        if(GUICursor.rollObj != null && GUICursor.rollObj.name.Substring(0, 1) == "R")
        {
            removeColliders(GUICursor.rollObj);
            landingTarget = GUICursor.rollObj;
        }
        if(notUsingMouse)
        {
            removeColliders(passedInTransform);
            landingTarget = passedInTransform;
        }
        IsDragging = true;
        RaycastHit hit = new  RaycastHit ();
        // If this first ray hits nothing, hit.distance stays 0 and the descent loop is skipped.
        Physics.Raycast(new  Ray (transform.position+Vector3.down*2, Vector3.down), out hit, 1000, terrainLayer);
        Debug.DrawRay(transform.position, Vector3.down, Color.red);
        // Every 0.05 seconds while more than 4 units above the terrain, a bot within 50 units of
        // it is pushed toward the destination with 4 times the horizontal offset, e.g. 3 units off
        // in x gives force 12, and 16 downward, switched to 20 upward when falling faster than 10.
        // No force is added within 5 units of the destination.
        while (hit.distance > 4)
        {
            if (Physics.Raycast(new  Ray (transform.position+Vector3.down, Vector3.down), out hit, 500, terrainLayer))
            {

                var distance = Vector3.Distance(transform.position, destination);
                if (hit.distance < 50)
                {
                    var newForce = new  Vector3 (0, 0, 0);
                    newForce.x = 4*(destination.x - transform.position.x);
                    newForce.z = 4*(destination.z - transform.position.z);
                    newForce.y = -16;
                    if ((rigidbody.velocity.y < -10) && (hit.distance < 50))
                        newForce.y = 20;
                    if ((rigidbody.velocity.y > -2) && (hit.distance > 75))
                        newForce.y = -8;
                    if (distance > 5)
                        rigidbody.AddForce(newForce);
                }
            }
            yield return new  WaitForSeconds ( 0.05f );
        }
        rigidbody.constraints = RigidbodyConstraints.None;
        IsDragging = false;
        // Landing starts travel, so the bot is counted in botsInMotion here, matching the
        // decrement on arrival.
        botsInMotion++;
        traveling = true;
        IsDragging = true;
        transform.FindChild ("robot").animation.Stop();
        transform.FindChild ("robot").animation.CrossFade("walk", 0.2f);
        GameObject engineObj = transform.FindChild("Retro").gameObject;
        engineObj.particleSystem.emissionRate = 0;
        onTheSurface = true;
        delivering = landingTarget;
        if (delivering != null)
        {
            destination = delivering.position;
            lastDestination = destination;
            // Landing on a target adds 7 efficiency, a plain landing 5.
            RoomInstance.addEfficiency(7);
        }
        else
            RoomInstance.addEfficiency(5);
        RoomInstance.newLandingStatic();
        // A child named "Payload" is detached and given its own Rigidbody so it falls separately
        // from the bot.
        Transform payload = transform.FindChild("Payload");
        if (payload != null)
        {
            payload.parent = null;
            payload.gameObject.AddComponent("Rigidbody");
        }

    }

    /// <summary>
    /// Raises the joint body's drag to the configured values while the mouse button is held, moving
    /// the joint along the mouse ray at the given distance each frame. On release it restores the
    /// drag, selects the body and detaches it, then waits for this bot's rigidbody to sleep before
    /// clearing constraints and rebuilding connections.
    /// </summary>
    public virtual System.Collections.IEnumerator DragObject(float distance)
    {
        float oldDrag = springJoint.connectedBody.drag;
        float oldAngularDrag = springJoint.connectedBody.angularDrag;

        springJoint.connectedBody.drag = drag;
        springJoint.connectedBody.angularDrag = angularDrag;
        mainCamera = FindCamera();
        while (Input.GetMouseButton(0))
        {

            var ray = mainCamera.ScreenPointToRay(Input.mousePosition);
            springJoint.transform.position = ray.GetPoint(distance);
            yield return null;
            }
        if (springJoint.connectedBody)
        {
            focusedObject = springJoint.connectedBody;
            RoomInstance.currentSelection = focusedObject.transform;


            springJoint.connectedBody.drag = oldDrag;
            springJoint.connectedBody.angularDrag = oldAngularDrag;
            springJoint.connectedBody = null;
        }
        while (!rigidbody.IsSleeping())
        {

            yield return null;
        }
        rigidbody.constraints = RigidbodyConstraints.None;
        IsDragging = false;
        RoomInstance.makeConnectionsStatic();
    }

    
    public virtual void OnGUI()
    {
        // The synergy marker is a square of side 60 pixels on a 600-pixel-high screen, scaling
        // with height and centred on the bot; screen y is flipped because GUI coordinates start at
        // the top.
        if(InSynergy || pointValue != string.Empty)
        {
            Vector2 vscreenpos;
            vscreenpos = FindCamera().WorldToScreenPoint(transform.position);
            float tSize = 30.0f * Screen.height/600.0f;
            if(InSynergy)
                GUI.DrawTexture(new  Rect (vscreenpos.x - tSize,  Screen.height-vscreenpos.y -  tSize, tSize * 2.0f, tSize * 2.0f), splatTexture[0]);
            if(pointValue != string.Empty)
                GUI_tools.GUILabelGlow(new  Rect (vscreenpos.x - 20, Screen.height-vscreenpos.y - tSize, 40, 20), pointValue, Color.white);
        }
    }

    /// <summary>
    /// The argument is ignored; any value clears the label.
    /// </summary>
    public virtual void ClearPointValue(string aval)
    {
        pointValue = string.Empty;
    }

    public virtual void ShowPointValue(string aval)
    {
        pointValue = aval;
    }
    public virtual void setSynergy(bool newVal)
    {
        InSynergy = newVal;
    }

    /// <summary>
    /// Only sets the flag and turns the thruster particles on; Update does the climb and removal.
    /// </summary>
    public virtual void FlyAway()
    {   
        flyingAway = true;
        GameObject engineObj = transform.FindChild("Retro").gameObject;
        engineObj.particleSystem.emissionRate = 1000;
    }

    /// <summary>
    /// Prefers a Camera component on this object, falling back to the main camera.
    /// </summary>
    public virtual Camera FindCamera()
    {
        if (camera)
            return camera;
        else
            return Camera.main;
    }

    /// <summary>
    /// Any current delivery target is faded and destroyed first. The destination is snapped to the
    /// terrain by casting down from 100 units above it, and is kept unchanged if that misses. The
    /// bot is counted in botsInMotion only if it was not already traveling.
    /// </summary>
    public virtual void setDestination(Vector3 tDest)
    {
        
        if (delivering != null)
        {
            delivering.SendMessage("Fade");
            if (QualitySettings.GetQualityLevel() > 1)
                Instantiate(workSmoke, delivering.transform.position + new Vector3 (0, 1, 0), Quaternion.identity);
            Destroy(delivering.gameObject, 1.5f);
            delivering = null;
        }
        this.rigidbody.drag = 1;
        RaycastHit hit = new  RaycastHit ();
        if (Physics.Raycast(tDest + new Vector3 (0, 100, 0), Vector3.down, out hit, 500, terrainLayer))
            tDest = hit.point;
        destination = tDest;
        lastDestination = destination;
        if (!traveling)
            botsInMotion++;
        traveling = true;
        IsDragging = true;
        if (transform.FindChild ("robot").animation.name != "walk")
            transform.FindChild ("robot").animation.Stop();
        transform.FindChild ("robot").animation.CrossFade("walk", 0.2f);
    }

    /// <summary>
    /// Returns true when the mouse ray's first hit is named "Plane", whether or not the bot moves;
    /// with dontMove set it only reports that. Otherwise it aims at the cursor's object if its name
    /// starts with "R", else at the hit point.
    /// </summary>
    public virtual bool goToLocation(bool dontMove)
    {
        print("goToLocation");
        mainCamera = FindCamera();
        RaycastHit hit = new  RaycastHit ();
        if (!Physics.Raycast(mainCamera.ScreenPointToRay(Input.mousePosition), out hit, 500))
        {
            return false;
        }
        else
        {
            if (hit.transform.name == "Plane")
            {
                 if (dontMove == false)
                {
                    if (delivering != null)
                    {
                        delivering.SendMessage("Fade");
                        if (QualitySettings.GetQualityLevel() > 1)
                            Instantiate(workSmoke, delivering.transform.position + new Vector3 (0, 1, 0), Quaternion.identity);
                        Destroy(delivering.gameObject, 1.5f);
                        delivering = null;
                    }
                    if (GUICursor.rollObj != null)
                        if (GUICursor.rollObj.name != string.Empty)
                        {

                            string rollName = GUICursor.rollObj.name;
                            string firstLetter = rollName.Substring(0, 1);
                            if (firstLetter ==  "R" )
                            {
                                delivering = GUICursor.rollObj;
                                destination = GUICursor.rollObj.transform.position;
                            }
                            else
                            {
                                delivering =  null ;
                                destination = hit.point;
                            }
                        }
                        else
                        {
                            delivering =  null ;
                            destination = hit.point;
                        }
                    else
                    {
                        delivering =  null ;
                        destination = hit.point;
                    }
                    lastDestination = destination;
                    if (!traveling)
                        botsInMotion++;
                    traveling = true;
                    IsDragging = true;
                    if (transform.FindChild ("robot").animation.name != "walk")
                        transform.FindChild ("robot").animation.Stop();
                    transform.FindChild ("robot").animation.CrossFade("walk", 0.2f);

                }
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Ends travel without the arrival check; the decrement expects this bot to have been counted
    /// in botsInMotion.
    /// </summary>
    public virtual void StopTraveling()
    {
        traveling = false;
        processing = Time.time + 5;
        // Same rule as on arrival: IsDragging reflects the count after this bot is removed from
        // botsInMotion.
        IsDragging = --botsInMotion > 0;
        this.rigidbody.velocity = new  Vector3 (0, 0, 0);
        this.rigidbody.angularVelocity = new  Vector3 (0, 0, 0);
        transform.FindChild ("robot").animation.CrossFade("work", 0.2f);
        this.rigidbody.drag = 20;
    }

    /// <summary>
    /// Stops every coroutine on this bot, including a running DropObject or DragObject, leaving
    /// their end steps undone.
    /// </summary>
    public virtual void stopDrop()
    {
        StopAllCoroutines();
    }
    public virtual void Main()
    {

    }
}
