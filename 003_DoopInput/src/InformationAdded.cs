/*
 * Holds the new arcs and new nodes produced together by a single inference step, such as
 * alphaInfoAdded.
 */
using System.Collections.Generic;

public class InformationAdded
{
    private List<Arc> newArcs;
    private List<Node> newNodes ;
    public InformationAdded(List<Arc> al, List<Node> nl)
    {
        this.newArcs = al;
        this.newNodes = nl;
    }

    public List<Arc> NewArcs
    {
        get { return this.newArcs; }
    }

    public List<Node> NewNodes
    {
        get { return this.newNodes; }   
    }
}
