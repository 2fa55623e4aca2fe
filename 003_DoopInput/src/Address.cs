/// <summary>
/// Identifies abstract addresses by an integer id, with Loc and SymbolicVar as concrete kinds, and
/// relates them to Node lists and points-to Arc lists. getNodeList compares the id with Node.Uid,
/// and the arc walks select arcs whose source node's Uid equals the id. Equality and hashing use
/// the id alone, but the object Equals of Loc and of SymbolicVar also demands the same subclass.
/// </summary>
public class Address : System.IEquatable<Address> {
    /// <summary>
    /// Set only by the Loc and SymbolicVar constructors; an Address built directly keeps 0.
    /// </summary>
    protected int addressId;
    public Address(){
    }
    public int AddressId{
        get { return addressId; }
    }
    /// <summary>
    /// Builds a probe Node carrying this id as uid and lets Node equality decide the match;
    /// Contains and IndexOf each scan the list, and the stored element, not the probe, is returned,
    /// or null if nothing matches.
    /// </summary>
    public Node getNode(System.Collections.Generic.List<Node> nodeList) {
        Interval i = new Interval(int.MaxValue, int.MinValue);
        Node n = new Node(addressId, i, 0);
        if(nodeList.Contains(n)) {
            return (nodeList[nodeList.IndexOf(n)]);
        }
        else {
            return (null);
        }
    }
    /// <summary>
    /// Every node whose Uid equals the id, in list order with duplicates kept; an empty list when
    /// none match.
    /// </summary>
    public System.Collections.Generic.List<Node> getNodeList(System.Collections.Generic.List<Node> nodeList) {
        System.Collections.Generic.List<Node> list = new System.Collections.Generic.List<Node>();
        foreach(Node n in nodeList) {
            if(n.Uid == addressId) {
                list.Add(n);
            }
        }
        return (list);
    }
    public virtual bool isInFunctionIDList(System.Collections.Generic.List<int> inFunctionIDList) {
        return (false);
    }
    /// <summary>
    /// Wraps each matching arc's destination Uid as a Loc whatever the destination's node type; Loc
    /// equality removes repeats, so two arcs to nodes with Uid 4 give one loc4.
    /// </summary>
    public System.Collections.Generic.List<Loc> directLocTargets(System.Collections.Generic.List<Arc> pointsToGraph) {
        System.Collections.Generic.List<Loc> list = new System.Collections.Generic.List<Loc>();
        foreach(Arc a in pointsToGraph) {
            if(a.Source.Uid.Equals(addressId)) {
                Loc tmpLoc = new Loc(a.Destination.Uid);
                if(!list.Contains(tmpLoc)) {
                    list.Add(tmpLoc);
                }
            }
        }
        return (list);
    }
    public virtual System.Collections.Generic.List<Arc> directTargets(System.Collections.Generic.List<Arc> pointsToGraph){
        return (new System.Collections.Generic.List<Arc>());
    }
    public bool Equals(Address other) {
        return (addressId.Equals(other.addressId));
    }
    public override bool Equals(object obj) {
        if(obj == null) {
            return (false);
        }
        Address addrObj = obj as Address;
        if(addrObj == null) {
            return (false);
        }
        else {
            return (Equals(addrObj));
        }
    }
    public override int GetHashCode() {
        return (addressId.GetHashCode());
    }
}
public class Loc : Address, System.IEquatable<Loc> {
    public Loc(int i){
        addressId = i;
    }
    public bool Equals(Loc other) {
        if(other == null) {
            return (false);
        }
        if(addressId == other.addressId) {
            return (true);
        }
        else {
            return (false);
        }
    }
    /// <summary>
    /// Only another Loc qualifies, so a Loc and a SymbolicVar with equal ids differ as objects.
    /// </summary>
    public override bool Equals(object obj) {
        if(obj == null) {
            return (false);
        }
        Loc locObj = obj as Loc;
        if(locObj == null) {
            return (false);
        }
        else {
            return (Equals(locObj));
        }
    }
    public override int GetHashCode() {
        return (addressId.GetHashCode());
    }
    public override string ToString() {
        return ("loc" + addressId);
    }
    public override bool isInFunctionIDList(System.Collections.Generic.List<int> inFunctionIDList) {
        return (inFunctionIDList.Contains(addressId));
    }
    /// <summary>
    /// Keeps whole arcs rather than targets; repeats are dropped by Arc equality on both endpoints.
    /// </summary>
    public System.Collections.Generic.List<Arc> directArcs(System.Collections.Generic.List<Arc> pointsToGraph) {
        System.Collections.Generic.List<Arc> list = new System.Collections.Generic.List<Arc>();
        foreach(Arc a in pointsToGraph) {
            if(a.Source.Uid.Equals(addressId) && !list.Contains(a)) {
                list.Add(a);
            }
        }
        return (list);
    }
}
public class SymbolicVar : Address, System.IEquatable<SymbolicVar> {
    public SymbolicVar(int i){
        addressId = i;
    }
    public bool Equals(SymbolicVar other) {
        if(other == null) {
            return (false);
        }
        if(addressId == other.addressId) {
            return (true);
        }
        else {
            return (false);
        }
    }
    public override bool Equals(object obj) {
        if(obj == null) {
            return (false);
        }
        SymbolicVar symObj = obj as SymbolicVar;
        if(symObj == null) {
            return (false);
        }
        else {
            return (Equals(symObj));
        }
    }
    public override int GetHashCode() {
        return (addressId.GetHashCode());
    }
    public override string ToString() {
        return ("a" + addressId);
    }
}
