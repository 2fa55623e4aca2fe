/// <summary>
/// Represents offset expressions and evaluates each to an Interval of ints against a list of nodes,
/// treating int.MinValue as minus infinity and int.MaxValue as plus infinity. An Interval evaluates
/// to itself, a ConstantValue to a single-point interval, a NumericalVar to the evaluation of the
/// first node whose Uid equals its id, and a LinerExpression sums a constant with
/// coefficient-times-variable terms using the Interval operators. A null evaluation marks a
/// variable that no node resolves, and LinerExpression passes it straight out. CoefNumVarPair and
/// its comparer give the terms of a LinerExpression set semantics keyed on coefficient and variable
/// id.
/// </summary>
public class OffsetExpr : System.IEquatable<OffsetExpr> {
    public OffsetExpr(){
    }
    /// <summary>
    /// Base result is null; Interval, ConstantValue, NumericalVar and LinerExpression override it.
    /// </summary>
    public virtual Interval getEvaluation(System.Collections.Generic.List<Node> nodeList) {
        return (null);
    }
    public bool Equals(OffsetExpr other) {
        // Dispatches on runtime type; pairs of mixed types are never equal through this path.
        if(this is Interval && other is Interval) {
            return (((Interval)this).Equals((Interval)other));
        }
        else if(this is NumericalVar && other is NumericalVar) {
            return (((NumericalVar)this).Equals((NumericalVar)other));
        }
        else if(this is LinerExpression && other is LinerExpression) {
            return (((LinerExpression)this).Equals((LinerExpression)other));
        }
        else if(this is ConstantValue && other is ConstantValue) {
            return (((ConstantValue)this).Equals((ConstantValue)other));
        }
        else {
            return (false);
        }
    }
    public override bool Equals(object obj) {
        if(obj == null) {
            return (false);
        }
        OffsetExpr offExpObj = obj as OffsetExpr;
        if(offExpObj == null) {
            return (false);
        }
        else {
            return (Equals(offExpObj));
        }
    }
    public override int GetHashCode() {
        return (base.GetHashCode());
    }
    /// <summary>
    /// Same bounds scan as Node.convexUnion: [2,5] and [-1,3] give [-1,5], and an empty list gives
    /// the inverted [int.MaxValue, int.MinValue].
    /// </summary>
    public Interval convexUnionList(System.Collections.Generic.List<Interval> intList) {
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
}
public class Interval : OffsetExpr, System.IEquatable<Interval> {
    private int lowerBound;
    private int upperBound;
    /// <summary>
    /// Leaves both bounds at 0, the interval [0,0].
    /// </summary>
    public Interval() {
    }
    public Interval(int l, int u){
        lowerBound = l;
        upperBound = u;
    }
    public int LowerBound{
        get { return lowerBound; }
    }
    public int UpperBound{
        get { return upperBound; }
    }
    /// <summary>
    /// Sentinel bounds print as infinities, so new Interval(int.MinValue, 7) prints [-oo,7]; other
    /// values print as numbers.
    /// </summary>
    public override string ToString() {
        string resultInterval = string.Empty;
        resultInterval += "[";
        if(lowerBound.Equals(int.MinValue)) {
            resultInterval += "-oo";
        }
        else {
            resultInterval += lowerBound;
        }
        resultInterval += ",";
        if(upperBound.Equals(int.MaxValue)) {
            resultInterval += "+oo";
        }
        else {
            resultInterval += upperBound;
        }
        resultInterval += "]";
        return (resultInterval);
    }
    public bool Equals(Interval other) {
        if(lowerBound.Equals(other.LowerBound) && upperBound.Equals(other.UpperBound)) {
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
        Interval intervalObj = obj as Interval;
        if(intervalObj == null) {
            return (false);
        }
        else {
            return (Equals(intervalObj));
        }
    }
    /// <summary>
    /// XOR of the bounds, so [a,b] and [b,a] collide, which only costs speed since Equals still
    /// tells them apart.
    /// </summary>
    public override int GetHashCode() {
        return (lowerBound.GetHashCode() ^ upperBound.GetHashCode());
    }
    /// <summary>
    /// Smallest interval covering both, as a new object: [0,4] with [8,12] gives [0,12]; a null
    /// argument returns this same instance unchanged.
    /// </summary>
    public Interval convexUnion(Interval other) {
        if(other == null) {
            return (this);
        }
        int down = lowerBound;
        int up = upperBound;
        if(down > other.lowerBound) {
            down = other.lowerBound;
        }
        if(up < other.upperBound) {
            up = other.upperBound;
        }
        return (new Interval(down, up));
    }
    /// <summary>
    /// Reads the sentinels as infinities and sets the result's sign from the operands' signs, so
    /// (int.MinValue, -3) gives int.MaxValue, and infinity or a finite value times 0 gives 0; two
    /// finite values are multiplied directly, e.g. (2, 3) gives 6.
    /// </summary>
    private static int multiplyInfinity(int a, int b) {
        if(a.Equals(int.MinValue)) {
            if(b.Equals(int.MinValue)) {
                return (int.MaxValue);
            }
            else if(b.Equals(int.MaxValue)) {
                return (int.MinValue);
            }
            else if(b > 0) {
                return (int.MinValue);
            }
            else if(b < 0) {
                return (int.MaxValue);
            }
            else {
                return (0);
            }
        }
        else if(a.Equals(int.MaxValue)) {
            if(b.Equals(int.MinValue)) {
                return (int.MinValue);
            }
            else if(b.Equals(int.MaxValue)) {
                return (int.MaxValue);
            }
            else if(b > 0) {
                return (int.MaxValue);
            }
            else if(b < 0) {
                return (int.MinValue);
            }
            else {
                return (0);
            }
        }
        else {
            if(a > 0) {
                if(b.Equals(int.MinValue)) {
                    return (int.MinValue);
                }
                else if(b.Equals(int.MaxValue)) {
                    return (int.MaxValue);
                }
                else {
                    return (a * b);
                }
            }
            else if(a < 0) {
                if(b.Equals(int.MinValue)) {
                    return (int.MaxValue);
                }
                else if(b.Equals(int.MaxValue)) {
                    return (int.MinValue);
                }
                else {
                    return (a * b);
                }
            }
            else {
                return (0);
            }
        }
    }
    /// <summary>
    /// Closed-interval overlap test: touching ends count, so [0,4] and [4,9] intersect while [0,3]
    /// and [4,9] do not.
    /// </summary>
    public bool interset(Interval other) {
        if(lowerBound > other.upperBound || other.lowerBound > upperBound) {
            return (false);
        }
        else {
            return (true);
        }
    }
    /// <summary>
    /// Returns this instance itself; the node list is ignored.
    /// </summary>
    public override Interval getEvaluation(System.Collections.Generic.List<Node> nodeList) {
        return (this);
    }
    /// <summary>
    /// Adds bound to bound, keeping an infinite bound infinite: [1,3] + [10,+oo] gives [11,+oo].
    /// Both operands must be non-null; finite sums are computed directly.
    /// </summary>
    public static Interval operator +(Interval i1, Interval i2) {
        int left, right;
        if(i1.lowerBound.Equals(int.MinValue) || i2.lowerBound.Equals(int.MinValue)) {
            left = int.MinValue;
        }
        else {
            left = i1.lowerBound + i2.lowerBound;
        }
        if(i1.upperBound.Equals(int.MaxValue) || i2.upperBound.Equals(int.MaxValue)) {
            right = int.MaxValue;
        }
        else {
            right = i1.upperBound + i2.upperBound;
        }
        return (new Interval(left, right));
    }
    /// <summary>
    /// Subtracts the other interval's upper bound from this lower bound and its lower from this
    /// upper, the widest possible difference: [5,9] - [1,2] gives [3,8]. An infinite bound on the
    /// side feeding each end makes that end infinite.
    /// </summary>
    public static Interval operator -(Interval i1, Interval i2) {
        int left, right;
        if(i1.lowerBound.Equals(int.MinValue) || i2.upperBound.Equals(int.MaxValue)) {
            left = int.MinValue;
        }
        else {
            left = i1.lowerBound - i2.upperBound;
        }
        if(i1.upperBound.Equals(int.MaxValue) || i2.lowerBound.Equals(int.MinValue)) {
            right = int.MaxValue;
        }
        else {
            right = i1.upperBound - i2.lowerBound;
        }
        return (new Interval(left, right));
    }
    /// <summary>
    /// Takes the least and greatest of the four corner products, which covers sign changes: [-2,3]
    /// * [4,5] has corners -8, -10, 12 and 15, giving [-10,15]. A null operand yields null rather
    /// than throwing.
    /// </summary>
    public static Interval operator *(Interval i1, Interval i2) {
        if(i1 == null || i2 == null) {
            return (null);
        }
        else {
            System.Collections.Generic.List<int> list = new System.Collections.Generic.List<int>();
            int leftl = i1.lowerBound;
            int leftr = i1.upperBound;
            int rightl = i2.lowerBound;
            int rightr = i2.upperBound;
            list.Add(multiplyInfinity(leftl, rightl));
            list.Add(multiplyInfinity(leftl, rightr));
            list.Add(multiplyInfinity(leftr, rightl));
            list.Add(multiplyInfinity(leftr, rightr));
            int[] allvalue = list.ToArray();
            return (new Interval(System.Linq.Enumerable.Min(allvalue), System.Linq.Enumerable.Max(allvalue)));
        }
    }
}
/// <summary>
/// A single integer that evaluates to [value,value] whatever the node list; ToString prints the
/// same form, e.g. [3,3], without the infinity notation Interval uses.
/// </summary>
public class ConstantValue : OffsetExpr, System.IEquatable<ConstantValue> {
    private int value;
    public ConstantValue(int value){
        this.value = value;
    }
    public bool Equals(ConstantValue other) {
        if(value == other.value) {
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
        ConstantValue constValueObj = obj as ConstantValue;
        if(constValueObj == null) {
            return (false);
        }
        else {
            return (Equals(constValueObj));
        }
    }
    public override int GetHashCode() {
        return (value.GetHashCode());
    }
    public override string ToString() {
        return ("[" + value + "," + value + "]");
    }
    public override Interval getEvaluation(System.Collections.Generic.List<Node> nodeList) {
        return (new Interval(value, value));
    }
}
/// <summary>
/// A variable named by an id; it prints as o followed by the id, e.g. o5, and has no interval of
/// its own.
/// </summary>
public class NumericalVar : OffsetExpr, System.IEquatable<NumericalVar> {
    private int id;
    public NumericalVar(int i){
        id = i;
    }
    public int Id{
        get { return id; }
    }
    public bool Equals(NumericalVar other) {
        if(id == other.id) {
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
        NumericalVar numObj = obj as NumericalVar;
        if(numObj == null) {
            return (false);
        }
        else {
            return (Equals(numObj));
        }
    }
    public override int GetHashCode() {
        return (id.GetHashCode());
    }
    public override string ToString() {
        return ("o" + id);
    }
    /// <summary>
    /// Takes the first node whose Uid equals the id, of any node type, and returns that node's
    /// getEvaluation result; null when the list is empty or nothing matches, which LinerExpression
    /// treats as unresolved.
    /// </summary>
    public override Interval getEvaluation(System.Collections.Generic.List<Node> nodeList) {
        foreach(Node n in nodeList) {
            if(n.Uid == id) {
                return (n.getEvaluation());
            }
        }
        return (null);
    }
}
/// <summary>
/// Used by LinerExpression's set so that pairs with equal coefficient and equal variable id count
/// as one term, whatever their references.
/// </summary>
public class CoefNumVarPairComparer : System.Collections.Generic.IEqualityComparer<CoefNumVarPair> {
    public CoefNumVarPairComparer(){
    }
    public bool Equals(CoefNumVarPair x, CoefNumVarPair y) {
        // The same reference, including two nulls, is equal; exactly one null is unequal.
        if(object.ReferenceEquals(x, y)) {
            return (true);
        }
        if(object.ReferenceEquals(x, null) || object.ReferenceEquals(y, null)) {
            return (false);
        }
        return (x.Coefficient.Equals(y.Coefficient) && x.NumVar.Equals(y.NumVar));
    }
    public int GetHashCode(CoefNumVarPair product) {
        if(object.ReferenceEquals(product, null)) {
            return (0);
        }
        // The hash of an int is the int itself, so the result is id*coefficient+id, e.g.
        // coefficient 3 with o5 gives 5*3+5=20; a null variable gives 0. Equal pairs share id and
        // coefficient, hence the hash.
        int h1 = (product.NumVar == null) ? 0 : product.NumVar.Id.GetHashCode();
        int hashProductCode = product.Coefficient.GetHashCode();
        return (h1 * hashProductCode + h1);
    }
}
/// <summary>
/// One term of a LinerExpression: an integer coefficient times a NumericalVar; equality requires
/// both to match, the variable by id.
/// </summary>
public class CoefNumVarPair : System.IEquatable<CoefNumVarPair> {
    private int coefficient;
    private NumericalVar numVar;
    public CoefNumVarPair(int c, NumericalVar n){
        coefficient = c;
        numVar = n;
    }
    public int Coefficient{
        get { return coefficient; }
    }
    public NumericalVar NumVar{
        get { return numVar; }
    }
    public bool Equals(CoefNumVarPair other) {
        return ((Coefficient.Equals(other.Coefficient)) && (NumVar.Equals(other.NumVar)));
    }
    public override bool Equals(object obj) {
        if(obj == null) {
            return (false);
        }
        CoefNumVarPair coeffObj = obj as CoefNumVarPair;
        if(coeffObj == null) {
            return (false);
        }
        else {
            return (Equals(coeffObj));
        }
    }
    public int GetHashCode(CoefNumVarPair product) {
        // Check whether the object is null.
        if(object.ReferenceEquals(product, null)) {
            return (0);
        }
        // Solve null reference if exists:
        int h1 = (product.NumVar == null) ? 0 : product.NumVar.Id.GetHashCode();
        int hashProductCode = product.Coefficient.GetHashCode();
        return (h1 * hashProductCode + h1);
    }
}
public class LinerExpression : OffsetExpr, System.IEquatable<LinerExpression> {
    private System.Collections.Generic.HashSet<CoefNumVarPair> coEffNumVarPairs;
    private int constantFactor;
    public LinerExpression() {
        this.coEffNumVarPairs = new System.Collections.Generic.HashSet<CoefNumVarPair>(new CoefNumVarPairComparer());
    }
    /// <summary>
    /// The set passed in is kept as the same instance, so its comparer and any later changes by the
    /// caller carry into this expression.
    /// </summary>
    public LinerExpression(System.Collections.Generic.HashSet<CoefNumVarPair> coEffNumVarPair, int constantFactor) : this() {
        this.coEffNumVarPairs = new System.Collections.Generic.HashSet<CoefNumVarPair>(new CoefNumVarPairComparer());
        this.coEffNumVarPairs = coEffNumVarPair;
        this.constantFactor = constantFactor;
    }
    public bool Equals(LinerExpression other) {
        // The pairs are compared as sets, so their enumeration order plays no part.
        if(constantFactor == other.constantFactor && coEffNumVarPairs.SetEquals(other.coEffNumVarPairs)) {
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
        LinerExpression linerExprObj = obj as LinerExpression;
        if(linerExprObj == null) {
            return (false);
        }
        else {
            return (Equals(linerExprObj));
        }
    }
    /// <summary>
    /// Constant first, then plus, coefficient and variable per term in set enumeration order:
    /// constant 2 with term (3, o5) prints 2+3o5, and a negative coefficient prints as +-3.
    /// </summary>
    public override string ToString() {
        string liner = constantFactor.ToString();
        foreach(CoefNumVarPair coefNumVarPair in coEffNumVarPairs) {
            liner += "+" + coefNumVarPair.Coefficient.ToString() + coefNumVarPair.NumVar.ToString();
        }
        return (liner);
    }
    /// <summary>
    /// Starts from [c,c] and adds [coef,coef] times each variable's interval. Example: constant 2,
    /// term (3, o5), node with Uid 5 and offset [0,4]: [3,3]*[0,4] = [0,12], so the result is
    /// [2,14]. An empty term set gives [c,c].
    /// </summary>
    public override Interval getEvaluation(System.Collections.Generic.List<Node> nodeList) {
        Interval result = new Interval(constantFactor, constantFactor);
        foreach(CoefNumVarPair coefNumVarPair in coEffNumVarPairs) {
            Interval evalNum = coefNumVarPair.NumVar.getEvaluation(nodeList);
            Interval coeff = new Interval(coefNumVarPair.Coefficient, coefNumVarPair.Coefficient);
            if(evalNum != null) {
                result += coeff * evalNum;
            }
            else {
                // Any unresolved variable makes the whole expression unresolved, abandoning the
                // partial sum.
                return (null);
            }
        }
        return (result);
    }
}
