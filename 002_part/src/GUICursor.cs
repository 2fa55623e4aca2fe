/*
 * Turns the mouse position into a 3D cursor and shared hover state. Start loads the cursor
 * textures once into the static cursors array. Each Update raycasts from the mouse and sorts the
 * hit into a resource, a bot or nothing. It publishes the result through the static rollObj,
 * rolling and rollID fields, moves the cursor to the hit, swaps its texture only when the kind
 * changes, and fills GUI_tools.RobotToolTipStorage.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[System.Serializable]
public class GUICursor : MonoBehaviour
{
    [NonSerialized]
    public static Transform rollObj;
    public GUISkin blankStyle;
    private Vector3 rollPoint;
    public Color32 rollColor;
    public Color32 normalColor;
    [NonSerialized]
    public static string rolling = string.Empty;
    [NonSerialized]
    public static int rollID = -1;
    [NonSerialized]
    public static Texture[] cursors;
    /// <summary>
    /// Index of the texture now applied; the -1 set in Start forces the first hit to assign one.
    /// </summary>
    private int cursorIndex;
    public GUICursor()
    {
        // Color32 takes 0..255 channels: a pale yellow on roll-over and a light blue otherwise.
        this.rollColor = new Color32(255, 255, 180, 255);
        this.normalColor = new Color32(128, 196, 255, 255);
    }

    public virtual void Start()
    {
        this.blankStyle.label.richText = true;
        this.blankStyle.label.normal.textColor = new Color(255f, 255f, 255f, 255f);
        this.blankStyle.label.alignment = TextAnchor.MiddleCenter;
        this.cursorIndex = -1;
        // cursors is static, so only the first instance to start loads the textures.
        if (RuntimeServices.op_Equality(cursors, (Texture[])null))
        {
            UnityEngine.Object[] loadedCursors = Resources.LoadAll("cursors", typeof(Texture2D));
            cursors = (Texture[])new Texture2D[loadedCursors.Length];
            int i = 0;
            while (i < loadedCursors.Length)
            {
                cursors[i] = loadedCursors[i] as Texture2D;
                i = i + 1;
            }
        }
    }

    public virtual void Update()
    {
        // Cleared first so the tooltip disappears on any frame that returns early or hovers
        // nothing.
        GUI_tools.RobotToolTipStorage = string.Empty;
        if (cursors.Length < 1)
        {
            return;
        }
        Camera viewCamera = this.FindCamera();
        RaycastHit hit = new RaycastHit();
        if (!Physics.Raycast(viewCamera.ScreenPointToRay(Input.mousePosition), out hit, 500f))
        {
            return;
        }
        int pickedIndex = 0;
        rollID = -1;
        if (hit.transform.name != "Plane")
        {
            rolling = hit.transform.name;
            rollObj = hit.transform;
            if (rolling.Length > 10)
            {
                // In other game modes pickedIndex stays 0 and rolling keeps the full name, so the
                // tooltip logic below still runs.
                if (RoomInstance._instance.gameMode == 0)
                {
                    // Cuts the first two and last seven characters, so a 12-character name keeps
                    // characters 2 to 4, uppercased; names RoomInstance.FindRes rejects are
                    // treated as no hit.
                    rolling = rolling.Substring(2, rolling.Length - 9).ToUpper();
                    pickedIndex = 1;
                    if (!RoomInstance.FindRes(rollObj))
                    {
                        pickedIndex = -1;
                        rollObj = null;
                        rolling = string.Empty;
                    }
                }
            }
            else if (hit.transform.name.IndexOf(":") > -1)
            {
                // Names containing a colon are bots; without a BotController the text is just
                // "bot" and rollID stays -1.
                BotController botController = ((BotController)hit.transform.gameObject.GetComponent(typeof(BotController)));
                rolling = "bot";
                if (botController)
                {
                    rolling = botController.NodeText + "\n" + hit.transform.name;
                }
                pickedIndex = 2;
                if (botController)
                rollID = botController.ID;
            }
            else
            {
                pickedIndex = -1;
                rollObj = null;
                rolling = string.Empty;
            }
            this.rollPoint = hit.point;
            this.transform.position = hit.point;
        }
        // Plane hits and rejected hits show cursor 0, floating 1.25 units above the hit point and
        // spinning.
        if (hit.transform.name == "Plane" || pickedIndex < 0)
        {
            pickedIndex = 0;
            rolling = string.Empty;
            rollObj = null;
            this.transform.position = hit.point + Vector3.up;
            float raisedY = this.transform.position.y + 0.25f;
            Vector3 position = this.transform.position;
            position.y = raisedY;
            this.transform.position = position;
            this.transform.LookAt(hit.point + hit.normal + (Vector3.up * 2));
            this.transform.Rotate(Vector3.left, -90);
            // LookAt resets the orientation each frame, so the spin angle is Time.time * 90
            // degrees: one full turn every four seconds.
            this.transform.Rotate(Vector3.up, Time.time * 90);
        }
        // Indices 0, 1 and 2 are used, so the cursor folder needs at least three textures in load
        // order.
        if (this.cursorIndex != pickedIndex)
        {
            this.cursorIndex = pickedIndex;
            this.renderer.material.mainTexture = cursors[this.cursorIndex];
        }
        if (rolling != string.Empty)
        {
            // Shift shows the raw hover text; otherwise the RoomInstance tooltip for rollID is
            // used if it is non-empty.
            if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
            {
                GUI_tools.RobotToolTipStorage = rolling;
            }
            else
            {
                string tooltip = RoomInstance.RobotTooltip(rollID);
                if (tooltip != string.Empty)
                {
                    GUI_tools.RobotToolTipStorage = tooltip;
                }
            }
        }
    }

    public virtual Camera FindCamera()
    {
        // Uses this object's own Camera component when present, else Camera.main.
        return (!this.camera ? Camera.main : this.camera);
    }
}
