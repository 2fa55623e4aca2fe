/*
 * Keeps per-object data in a string-keyed dictionary and tracks how much world time passes between
 * checks; EventData adds fields describing one event. Constructors either hand a dictionary to
 * setup or fill the event fields directly, stamping the current GlobalData.WorldTime and a lookup
 * key.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class DataClass {
    public bool setupDone = false;
    public Dictionary<string, object> myData = new Dictionary<string, object>();
    public int lastUpdateClock = 0;

    public DataClass() {

    }

    public DataClass(Dictionary<string, object> data) {
        this.setup(data);
    }

    /// <summary>
    /// Stores the given dictionary reference itself, so later setProp calls write into the caller's
    /// dictionary; also marks setupDone.
    /// </summary>
    public virtual void setup(Dictionary<string, object> data) {
        this.myData = data;
        this.setupDone = true;
    }

    /// <summary>
    /// Returns string.Empty both for a missing key and when no dictionary is set, so an absent key
    /// can't be told apart from a stored empty string.
    /// </summary>
    public object getProp(string key) {
        if (this.myData == null) return string.Empty;
        if (this.myData.ContainsKey(key)) return this.myData[key];
        else return string.Empty;
    }

    public void setProp(string key, object dat) {
        if (this.myData == null) this.myData = new Dictionary<string, object>();
        this.myData[key] = dat;
    }

    public Dictionary<string, object> getData() {
        return this.myData;
    }

    /// <summary>
    /// Returns the world time passed since the previous call and records the current time: with
    /// lastUpdateClock 10 and WorldTime 25 it returns 15, then 0 until WorldTime changes.
    /// </summary>
    public int checkAndUpdateClock() {
        if (GlobalData.WorldTime != lastUpdateClock) {
            int elapsed = (GlobalData.WorldTime - lastUpdateClock);
            lastUpdateClock = GlobalData.WorldTime;
            return elapsed;
        }
        else {
            return 0;
        }
    }

    public virtual string UpdateTime() {
        return string.Empty;
    }

    public void debugme() {
        string dump = string.Empty;
        foreach (KeyValuePair<string, object> pair in this.myData) {
            dump += ("\n key[" + pair.Key + "] val[" + pair.Value + "]");
        }
        Debug.Log(dump);
    }
}

public class EventData : DataClass {
    public string eventType = string.Empty;
    public bool active = true;
    public bool needsAttention = false;
    public string eventDescription = string.Empty;
    public object eventObject;
    public int eventTime = 0;
    public string eventKey = string.Empty;
    public bool dismissed = false;

    public EventData() {

    }

    public EventData(Dictionary<string, object> data) {
        this.setup(data);
    }

    public EventData(string eType, object eTarget, bool inneedsAttention, string description) {
        Debug.Log("!!!!!! EVENT DATA WITH DESCRIPTION FOR KEY");
        this.eventType = eType;
        this.eventObject = eTarget;
        this.needsAttention = inneedsAttention;
        this.eventDescription = description;
        this.eventTime = GlobalData.WorldTime;
        // eTarget must be non-null here; type fire, a target printing as Tree and description
        // burning give the key fire_Tree_burning.
        this.eventKey = eType + "_" + eTarget.ToString() + "_" + description;
    }

    public EventData(string eType, object eTarget, bool inneedsAttention, string description, string e_key) {
        this.eventType = eType;
        this.eventObject = eTarget;
        this.needsAttention = inneedsAttention;
        this.eventDescription = description;
        this.eventTime = GlobalData.WorldTime;
        this.eventKey = e_key;
    }
}
