/// <summary>
/// Holds points-to graph nodes, each with a uid, a node id, a hot flag and an Interval offset, plus
/// subclasses that differ in how they compare and print. Node.Equals(Node) checks the runtime types
/// of both sides and hands matching pairs to the subclass's own Equals: LocNode compares uid and
/// offset, FunParameterNode uid and parameter, the others uid only. directTargets and
/// inDirectTargets walk a caller-supplied arc list one or two steps out from a node, and setOffset
/// widens the offset as further intervals arrive.
/// </summary>
public class Node : System.IEquatable<Node> {
    protected int nodeID;
    protected int uid;
    /// <summary>
    /// Stays false unless a constructor taking the hot flag is used.
    /// </summary>
    protected bool isHot;
    /// <summary>
    /// May be null when a constructor is given null; setOffset then adopts the first interval it
    /// receives.
    /// </summary>
    protected Interval offset;
    public Node(int uid, Interval e, int nodeId){
        this.uid = uid;
        offset = e;
        nodeID = nodeId;
    }
    public Node(int uid, Interval e, int nodeId, bool hot){
        this.uid = uid;
        offset = e;
        nodeID = nodeId;
        isHot = hot;
    }
    public int getID(){
        return (nodeID);
    }
    public Interval Offset{
        get { return offset; }
    }
    public int Uid{
        get { return uid; }
    }
    public bool IsHot{
        get { return isHot; }
    }
    /// <summary>
    /// Widens rather than replaces: an offset [0,4] given [8,12] becomes [0,12], the smallest
    /// interval covering both; a null argument leaves the offset as it was.
    /// </summary>
    public void setOffset(Interval e){
        if(offset == null) {
            offset = e;
        }
        else {
            offset = offset.convexUnion(e);
        }
    }
    public bool Equals(Node other) {
        if(other == null) {
            return (false);
        }
        // Branch order matters: LocNode and SymbolicNode are AddressNode subclasses, so they are
        // matched first, and the AddressNode branch tests exact types; a LocNode and a
        // SymbolicNode, or either and a plain AddressNode, compare unequal.
        if(this is LocNode && other is LocNode) {
            return (((LocNode)this).Equals((LocNode)other));
        }
        else if(this is SymbolicNode && other is SymbolicNode) {
            return (((SymbolicNode)this).Equals((SymbolicNode)other));
        }
        else if(this is FunParameterNode && other is FunParameterNode) {
            return (((FunParameterNode)this).Equals((FunParameterNode)other));
        }
        else if(this is FunReturnNode && other is FunReturnNode) {
            return (((FunReturnNode)this).Equals((FunReturnNode)other));
        }
        else if(this is NonLocSynergyNode && other is NonLocSynergyNode) {
            return (((NonLocSynergyNode)this).Equals((NonLocSynergyNode)other));
        }
        else if(this.GetType() == typeof(AddressNode) && other.GetType() == typeof(AddressNode)) {
            return (((AddressNode)this).Equals((AddressNode)other));
        }
        else {
            return (false);
        }
    }
    public override bool Equals(object obj) {
        if(obj == null) {
            return (false);
        }
        Node nodeObj = obj as Node;
        if(nodeObj == null) {
            return (false);
        }
        else {
            return (Equals(nodeObj));
        }
    }
    /// <summary>
    /// Uses no instance state: takes the lowest lower bound and highest upper bound, so [2,5] and
    /// [-1,3] give [-1,5]; an empty list gives [int.MaxValue, int.MinValue], whose lower bound
    /// exceeds its upper.
    /// </summary>
    public Interval convexUnion(System.Collections.Generic.List<Interval> intList) {
        int lower = int.MaxValue;
        int upper = int.MinValue;
        foreach(Interval i in intList) {
            if(i.LowerBound < lower) {
                lower = i.LowerBound;
            }
            if(i.UpperBound > upper) {
                upper = i.UpperBound;
            }
        }
        return (new Interval(lower, upper));
    }
    /// <summary>
    /// Returns destinations of arcs whose source equals this node under the type-dispatched Equals,
    /// in arc order with duplicates kept; for a LocNode the source must match the offset as well as
    /// the uid.
    /// </summary>
    public virtual System.Collections.Generic.List<Node> directTargets(System.Collections.Generic.List<Arc> pointsToGraph) {
        System.Collections.Generic.List<Node> list = new System.Collections.Generic.List<Node>();
        foreach(Arc a in pointsToGraph) {
            if(a.Source.Equals(this)) {
                list.Add(a.Destination);
            }
        }
        return (list);
    }
    /// <summary>
    /// Two steps out: the direct targets of each direct target, calling the virtual directTargets
    /// so overrides apply; with arcs a-&gt;b, b-&gt;c and b-&gt;d the result is c then d, and
    /// repeats are not removed.
    /// </summary>
    public System.Collections.Generic.List<Node> inDirectTargets(System.Collections.Generic.List<Arc> pointsToGraph) {
        System.Collections.Generic.List<Node> list = new System.Collections.Generic.List<Node>();
        System.Collections.Generic.List<Node> direct = directTargets(pointsToGraph);
        foreach(Node nNode in direct) {
            foreach(Node inDirectNode in nNode.directTargets(pointsToGraph)) {
                list.Add(inDirectNode);
            }
        }
        return (list);
    }
    public bool inFunctionIDList(System.Collections.Generic.List<int> inFunctionIDList) {
        if(inFunctionIDList.Contains(uid)) {
            return (true);
        }
        else {
            return (false);
        }
    }
    /// <summary>
    /// Virtual hook used by NumericalVar.getEvaluation; the base returns the stored offset itself,
    /// possibly null.
    /// </summary>
    public virtual Interval getEvaluation() {
        return (offset);
    }
}
/// <summary>
/// Equal to another SymbolicNode when uids match, whatever their offsets; prints as a, uid, comma
/// and offset, e.g. a5,[0,4].
/// </summary>
public class SymbolicNode : AddressNode, System.IEquatable<SymbolicNode> {
    public SymbolicNode(int aid, Interval e, int id) : base(aid, e, id){
    }
    public override string ToString() {
        string symbolic = string.Empty;
        symbolic += "a" + uid;
        symbolic += "," + offset;
        return (symbolic);
    }
    public override bool Equals(object obj) {
        if(obj == null) {
            return (false);
        }
        SymbolicNode symbolicNodeObj = obj as SymbolicNode;
        if(symbolicNodeObj == null) {
            return (false);
        }
        else {
            return (Equals(symbolicNodeObj));
        }
    }
    public override int GetHashCode() {
        return (uid.GetHashCode());
    }
    public bool Equals(SymbolicNode other) {
        if(other == null) {
            return (false);
        }
        return (uid.Equals(other.uid));
    }
}
/// <summary>
/// Equality needs both the uid and the offset bounds to match, while the hash uses the uid alone,
/// so equal nodes still hash alike.
/// </summary>
public class LocNode : AddressNode, System.IEquatable<LocNode> {
    public LocNode(int locId, Interval e, int id) : base(locId, e, id){
    }
    public override string ToString() {
        string location = string.Empty;
        location += "loc" + uid;
        location += "," + offset;
        return (location);
    }
    public bool Equals(LocNode other) {
        if(uid.Equals(other.uid) && offset.Equals(other.offset)) {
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
        LocNode locNodeObj = obj as LocNode;
        if(locNodeObj == null) {
            return (false);
        }
        else {
            return (Equals(locNodeObj));
        }
    }
    public override int GetHashCode() {
        return (uid.GetHashCode());
    }
}
/// <summary>
/// Equal to another AddressNode on uid alone; Node.Equals routes here only when both sides are
/// exactly AddressNode.
/// </summary>
public class AddressNode : Node, System.IEquatable<AddressNode> {
    public AddressNode(int addressId, Interval e, int id) : base(addressId, e, id){
    }
    public bool Equals(AddressNode other) {
        return (uid.Equals(other.uid));
    }
    public override bool Equals(object obj) {
        if(obj == null) {
            return (false);
        }
        AddressNode addressNodeObj = obj as AddressNode;
        if(addressNodeObj == null) {
            return (false);
        }
        else {
            return (Equals(addressNodeObj));
        }
    }
    public override int GetHashCode() {
        return (uid.GetHashCode());
    }
}
/// <summary>
/// Compared on uid only; the printed form has no comma before the offset, e.g. s3[0,4].
/// </summary>
public class NonLocSynergyNode : Node, System.IEquatable<NonLocSynergyNode> {
    public NonLocSynergyNode(int fid, Interval e, int id) : base(fid, e, id){
    }
    public NonLocSynergyNode(int fid, Interval e, int id, bool hot) : base(fid, e, id, hot){
    }
    public override string ToString() {
        return ("s" + uid + offset);
    }
    public bool Equals(NonLocSynergyNode other) {
        if(uid == other.uid) {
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
        NonLocSynergyNode functionNodeObj = obj as NonLocSynergyNode;
        if(functionNodeObj == null) {
            return (false);
        }
        else {
            return (Equals(functionNodeObj));
        }
    }
    public override int GetHashCode() {
        return (uid.GetHashCode());
    }
}
/// <summary>
/// Compared on uid only and printed with (r) after the uid, e.g. f2(r),[0,4].
/// </summary>
public class FunReturnNode : Node, System.IEquatable<FunReturnNode> {
    public FunReturnNode(int fid, Interval e, int id) : base(fid, e, id){
    }
    public FunReturnNode(int fid, Interval e, int id, bool hot) : base(fid, e, id, hot){
    }
    public override string ToString() {
        string f = string.Empty;
        f += "f" + uid + "(r)";
        f += "," + offset;
        return (f);
    }
    public bool Equals(FunReturnNode other) {
        if(uid.Equals(other.uid)) {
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
        FunReturnNode functionReturnNodeObj = obj as FunReturnNode;
        if(functionReturnNodeObj == null) {
            return (false);
        }
        else {
            return (Equals(functionReturnNodeObj));
        }
    }
    public override int GetHashCode() {
        return (uid.GetHashCode());
    }
}
/// <summary>
/// Distinguished by uid and parameter together, so parameters 1 and 2 of the same uid differ;
/// prints as f2(1),[0,4].
/// </summary>
public class FunParameterNode : Node, System.IEquatable<FunParameterNode> {
    private int parameter;
    public FunParameterNode(int fid, Interval e, int p, int id) : base(fid, e, id){
        parameter = p;
    }
    public int Parameter{
        get { return parameter; }
    }
    public bool Equals(FunParameterNode other) {
        if(uid == other.uid && parameter == other.parameter) {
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
        FunParameterNode functionParameterNodeObj = obj as FunParameterNode;
        if(functionParameterNodeObj == null) {
            return (false);
        }
        else {
            return (Equals(functionParameterNodeObj));
        }
    }
    public override int GetHashCode() {
        // Product of uid and parameter; equal nodes give equal products, and any parameter 0 gives
        // 0, e.g. uid 3 with parameter 0.
        return ((uid * parameter).GetHashCode());
    }
    public override string ToString() {
        string fpr = string.Empty;
        fpr += "f" + uid + "(" + parameter + ")";
        fpr += "," + offset;
        return (fpr);
    }
}
