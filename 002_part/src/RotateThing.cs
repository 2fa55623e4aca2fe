/// <summary>
/// Turns the object each physics step about axis, in its local space, at rotrate degrees per
/// second; axis defaults to straight up.
/// </summary>
[System.Serializable]
public class RotateThing : UnityEngine.MonoBehaviour
{
    public float rotrate;
    public UnityEngine.Vector3 axis;

    public RotateThing()
    {
        axis = new UnityEngine.Vector3(0, 1, 0);
    }
    
    // Use this for initialization
    public virtual void Start () 
    {
    }

    public virtual void FixedUpdate () 
    {
        this.transform.Rotate(axis * rotrate * UnityEngine.Time.deltaTime);
    }

    public virtual void Main () 
    {
    }
}
