/// <summary>
/// A directed points-to edge from a source Node to a destination Node; two arcs are equal when both
/// endpoints are equal under Node equality, and ToString joins the endpoints' own strings with an
/// arrow, e.g. loc3,[0,4]-&gt;a5,[0,0].
/// </summary>
public class Arc : System.IEquatable<Arc> {
    private Node source;
    private Node destination;
    public Arc(Node l, Node r){
        source = l;
        destination = r;
    }
    public Node Source{
        get { return source; }
    }
    public Node Destination{
        get { return destination; }
    }
    public bool Equals(Arc other) {
        if(other == null) {
            return (false);
        }
        if(source.Equals(other.source) && destination.Equals(other.destination)) {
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
        Arc arcObj = obj as Arc;
        if(arcObj == null) {
            return (false);
        }
        else {
            return (Equals(arcObj));
        }
    }
    public override string ToString() {
        return (source.ToString() + "->" + destination.ToString());
    }
}
