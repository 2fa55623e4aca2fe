/// <summary>
/// Turns the object each physics step about axis, in local space, at rotrate degrees per second,
/// scaled by GlobalData.PlanetSlowdownPercent while the current mission changes rotation, so a
/// factor of 0.5 halves the speed.
/// </summary>
[System.Serializable]
public class RotateThingAware : UnityEngine.MonoBehaviour
{
    public float rotrate;
    public UnityEngine.Vector3 axis;

    public RotateThingAware()
    {
        axis = new UnityEngine.Vector3(0, 1, 0);
    }
    
    // Use this for initialization
    public virtual void Start () 
    {
    }

    public virtual void FixedUpdate () 
    {
        if (GlobalData.CurrentMissionChangesRotation == true)
        {
            this.transform.Rotate(axis * (GlobalData.PlanetSlowdownPercent * rotrate) * UnityEngine.Time.deltaTime);
        }
        else
        {
            this.transform.Rotate(axis * rotrate * UnityEngine.Time.deltaTime);
        }
    }

    public virtual void Main () 
    {
    }
}
