/*
 * Turns pointer-analysis XML into constraint objects, graph nodes and per-location size intervals
 * for the rest of the program. parseXml is the main entry point. It walks memcpy, write and
 * pointer-flow elements and hands each side to parsePointerPair, which splits the work between
 * parseAddress and parseOffset. parseReadLhs and the function-argument and function-return
 * branches register nodes in NodeList, and those nodes take ids from the static nodeId counter.
 * That counter is never reset, so ids keep rising across every parse and every parser instance.
 * The memory-element readers and getArcFrom each parse the XML they are given and need no earlier
 * call.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using System.Linq;
using System.Collections;
using System;
using System.IO;
using UnityEngine;

class XmlParser
{
	/// <summary>
	/// Next id to hand out. It starts at 1 and is only ever used through nodeId++. Being static, it
	/// is shared by all XmlParser instances and is not reset between documents.
	/// </summary>
	public static int nodeId = 1;
	/// <summary>
	/// Registry of nodes created for reads and for function arguments and returns. Lookups use
	/// List.Contains and IndexOf, so matching follows the node types' Equals, and the first equal
	/// entry is the one reused.
	/// </summary>
	public List<Node> NodeList = new List<Node> ();

	public XmlParser ()
	{
	}

	public XmlParser (List<Node> nodelist)
	{
		// Stores the caller's list object itself, so nodes added during parsing are also visible
		// through the caller's reference.
		NodeList = nodelist;
	}

	public List<Node> getNodeList(){
		// Returns the live list, not a copy, so changes made by the caller affect later lookups.
		return NodeList;
	}

	/// <summary>
	/// Builds the node for the left side of a read. Both a var-address under address-component and
	/// a var-offset under offset-component must be present; otherwise the result is null, and
	/// parseXml passes that null into the read constraint.
	/// </summary>
	public SymbolicNode parseReadLhs (IEnumerable<XElement> pointerPair)
	{
		IEnumerable<XElement> addressComponent =
			from i in pointerPair.Descendants ("address-component")
			select i;

		IEnumerable<XElement> offsetComponent =
			from i in pointerPair.Descendants ("offset-component")
			select i;
		//get part from addressComponent
		IEnumerable<XElement> variableAddress =
			from i in addressComponent.Descendants ("var-address")
			select i;

		IEnumerable<XElement> variableOffset =
			from i in offsetComponent.Descendants ("var-offset")
			select i;

		if (elementCount (variableAddress) > 0 && elementCount (variableOffset) > 0) {
			// The node key is the var-address uid; when several var-address elements exist, the
			// last uid attribute wins (see getResultFromNode).
			int symbolickey = getResultFromNode (variableAddress, "uid");
			// The lower bound int.MaxValue sits above the upper bound int.MinValue. This is the
			// same inverted pair that the function-node branches call emptyOffset and that
			// getIntervalFrom returns when it finds nothing.
			Interval symbolicvalue = new Interval (int.MaxValue, int.MinValue);
            NumericalVar offset = new NumericalVar(getResultFromNode (variableOffset, "uid"));
			// This probe, with id 0, is used only for the lookup below and is never added to
			// NodeList.
			SymbolicNode symNode = new SymbolicNode (symbolickey, symbolicvalue, 0);
			if (NodeList.Contains(symNode)) {
				// When an equal node is already registered, the stored instance is returned rather
				// than the probe, so callers get the object held in the list.
				return (SymbolicNode)NodeList [NodeList.IndexOf (symNode)];
			} else {
				// Only a miss consumes an id. For example, with nodeId at 7, the new node gets id
				// 7 and nodeId becomes 8.
				symNode = new SymbolicNode (symbolickey, symbolicvalue, nodeId++);
				NodeList.Add (symNode);
				return symNode;
			}
		}
		return null;
	}

	/// <summary>
	/// Picks the address kind by presence, with var-address first. A var-address yields a
	/// SymbolicVar even when a global-memory-location is also present; with neither, the result is
	/// null.
	/// </summary>
	public Address parseAddress (IEnumerable<XElement> addressComponent)
	{		
		IEnumerable<XElement> variableAddress =
			from i in addressComponent.Descendants ("var-address")
			select i;

		IEnumerable<XElement> memoryLoc =
			from i in addressComponent.Descendants ("global-memory-location")
			select i;

		if (elementCount (variableAddress) > 0) {
			return new SymbolicVar (
				                  getResultFromNode (variableAddress, "uid"));
		} else if (elementCount (memoryLoc) > 0) {
			return new Loc (getResultFromNode (memoryLoc, "uid"));
		} else {
			return null;
		}
	}

	/// <summary>
	/// Offset kinds are tried in a fixed order: var-offset, constant-value, interval-value, then
	/// linear-expression. The first one present wins, and null comes back when none is.
	/// </summary>
	public OffsetExpr parseOffset (IEnumerable<XElement> offsetComponent)
	{		
		IEnumerable<XElement> variableOffset =
			from i in offsetComponent.Descendants ("var-offset")
			select i;

		IEnumerable<XElement> constantOffset =
			from i in offsetComponent.Descendants ("constant-value")
			select i;

		IEnumerable<XElement> intervalOffset =
			from i in offsetComponent.Descendants ("interval-value")
			select i;

		IEnumerable<XElement> linearOffset =
			from i in offsetComponent.Descendants ("linear-expression")
			select i;

		if (elementCount (variableOffset) > 0) {           

			return new NumericalVar (
				                   getResultFromNode (variableOffset, "uid"));
		} else if (elementCount (constantOffset) > 0) {
			// A constant-value with value="4" gives Interval(4, 4), a single point.
			int value = getResultFromNode (constantOffset, "value");
			return new Interval (value, value);
		} else if (elementCount (intervalOffset) > 0) {
			// Only the last lower-bound and upper-bound attributes across all interval-value
			// descendants are used.
			string lower = intervalOffset.Attributes ("lower-bound").Last ().Value;
			string upper = intervalOffset.Attributes ("upper-bound").Last ().Value;
			int lowerCast;
			// "-oo" and "+oo" mark unbounded ends and map to int.MinValue and int.MaxValue. For
			// example, lower "-oo" and upper "16" give Interval(int.MinValue, 16). Any other
			// non-integer text makes Convert.ToInt32 throw FormatException.
			if (lower.Equals ("-oo")) {
				lowerCast = int.MinValue;
			} else {
				lowerCast = Convert.ToInt32 (lower);
			}

			int upperCast;
			if (upper.Equals ("+oo")) {
				upperCast = int.MaxValue;
			} else {
				upperCast = Convert.ToInt32 (upper);
			}
			return new Interval (lowerCast, upperCast);
		} else if (elementCount (linearOffset) > 0) {
			// Because of the return inside the loop, only the first linear-expression element is
			// converted.
			foreach (XElement element in linearOffset) {
				// Pairs are kept in a set using CoefNumVarPairComparer, so pairs that this
				// comparer treats as equal are stored once.
				HashSet<CoefNumVarPair> pairList = new HashSet<CoefNumVarPair> (new CoefNumVarPairComparer ());
				IEnumerable<XElement> components =
					from i in element.Descendants ("component")
					select i;

				foreach (XElement component in components) {                   
					// Each component supplies its coefficient and var-uid. A missing attribute
					// makes Last throw InvalidOperationException.
					int coef = Convert.ToInt32 (component.Attributes ("coefficient").Last ().Value);
					NumericalVar numvar = new NumericalVar (
						                      Convert.ToInt32 (component.Attributes ("var-uid").Last ().Value));
					CoefNumVarPair pair = new CoefNumVarPair (coef, numvar);

					if (!pairList.Contains (pair)) {
						pairList.Add (pair);
					}
				}

				IEnumerable<XElement> factors =
					from i in element.Descendants ("constant-factor")
					select i;

				// The constant term is the last value attribute among the constant-factor
				// descendants; without one, getResultFromNode throws.
				return new LinerExpression (pairList, getResultFromNode (factors, "value"));
			}
		}
		return null;
	}

	/// <summary>
	/// Either part of the returned pair can be null when its component is absent or of an
	/// unrecognized kind. An empty input gives a pair of two nulls.
	/// </summary>
	public PointerPair parsePointerPair (IEnumerable<XElement> pointerPair)
	{
		IEnumerable<XElement> addressComponent =
			from i in pointerPair.Descendants ("address-component")
			select i;

		IEnumerable<XElement> offsetComponent =
			from i in pointerPair.Descendants ("offset-component")
			select i;

		//get part from addressComponent
		Address a = parseAddress (addressComponent);
		//get part from offsetComponent
		OffsetExpr b = parseOffset (offsetComponent);

		return new PointerPair (a, b);
	}

	/// <summary>
	/// Reads an integer attribute from a whole sequence, and the last matching attribute across all
	/// elements wins. No attribute at all makes Last throw InvalidOperationException, and
	/// non-numeric text makes Convert.ToInt32 throw FormatException.
	/// </summary>
	private int getResultFromNode (IEnumerable<XElement> node, string attibute)
	{
		return Convert.ToInt32 (node.Attributes (attibute).Last ().Value); 
	}

	private int elementCount (IEnumerable<XElement> node)
	{
		// Enumerates the entire sequence to count it; every caller only compares the result with
		// zero.
		int count = 0;
		foreach (XElement element in node) {
			count += 1;
		}
		return count;
	}

	/// <summary>
	/// Constraints are appended in three passes: all memcpy elements, then all write elements, then
	/// all pointer-flow elements. List order therefore follows element kind before document
	/// position.
	/// </summary>
	public List<Constraint> parseXml (string xml, string name = "")
	{   
		List<Constraint> result = new List<Constraint> ();
		// xml must be non-null, since Equals is called on it. An empty string returns an empty
		// list without parsing, and malformed text makes XDocument.Parse throw XmlException.
		if (xml.Equals (string.Empty)) {
			return result;
		}
		XDocument xDoc = XDocument.Parse (xml);
		IEnumerable<XElement> flowElement = 
			from i in xDoc.Descendants ("pointer-flow") select i;
		IEnumerable<XElement> writeElement =
			from i in xDoc.Descendants ("write") select i;
		IEnumerable<XElement> memcpy =
			from i in xDoc.Descendants ("memcpy") select i;

		foreach (XElement element in memcpy) {
			//get left part
			IEnumerable<XElement> target =
				from i in element.Descendants ("target") select i;
			IEnumerable<XElement> targetPointPair =
				from i in target.Descendants ("pointer-pair") select i;

			//get right part
			IEnumerable<XElement> source =
				from i in element.Descendants ("source") select i;            
			IEnumerable<XElement> sourcePointPair =
				from i in source.Descendants ("pointer-pair") select i; 

			//get length
			IEnumerable<XElement> lengthElement =
				from i in element.Descendants ("length") select i; 

			PointerPair left = parsePointerPair (targetPointPair);
			PointerPair right = parsePointerPair (sourcePointPair);
			// The copy length is read as an offset expression from the length element, so it can
			// be a constant, an interval, a variable or a linear expression.
			OffsetExpr offset = parseOffset (lengthElement);

			MemcpyWriteConstraint memConstraint = new MemcpyWriteConstraint (left, right, offset);

			// List.Contains uses the constraint's Equals, so an equal memcpy constraint from an
			// earlier element is not added twice.
			if (!result.Contains (memConstraint)) {
				result.Add (memConstraint);
			}
		}

		// Each write becomes a StarWriteConstraint built from its lhs and rhs pointer pairs.
		foreach (XElement element in writeElement) {            
			//get left part
			IEnumerable<XElement> lhs =
				from i in element.Descendants ("lhs") select i;
			IEnumerable<XElement> rhs =
				from i in element.Descendants ("rhs") select i;

			IEnumerable<XElement> lhsPointPair =
				from i in lhs.Descendants ("pointer-pair") select i; 
			IEnumerable<XElement> rhsPointPair =
				from i in rhs.Descendants ("pointer-pair") select i; 

			PointerPair left = parsePointerPair (lhsPointPair);
			PointerPair right = parsePointerPair (rhsPointPair);

			StarWriteConstraint starConstraint = new StarWriteConstraint (left, right);

			if (!result.Contains (starConstraint)) {
				result.Add (starConstraint);
			}
		}

		// The constraint kind is chosen by the first matching test. An lhs arg-fp is checked
		// first, then an lhs pointer-pair (the read forms), and otherwise the rhs function tests;
		// a flow matching none of these adds nothing.
		foreach (XElement element in flowElement) {

			//get left part
			IEnumerable<XElement> lhs =
				from i in element.Descendants ("lhs") select i;
			IEnumerable<XElement> lhsPointPair =
				from i in lhs.Descendants ("pointer-pair") select i;
			IEnumerable<XElement> lhsfpArg =
				from i in lhs.Descendants ("arg-fp") select i;
			IEnumerable<XElement> lhsfunArg =
				from i in lhs.Descendants ("function-arg") select i;
			IEnumerable<XElement> lhsfuncRet =
				from i in lhs.Descendants ("function-return") select i;


			//get right part
			IEnumerable<XElement> rhs =
				from i in element.Descendants ("rhs") select i;

			IEnumerable<XElement> rhsPointPair =
				from i in rhs.Descendants ("pointer-pair") select i;
			IEnumerable<XElement> rhsDeref =
				from i in rhs.Descendants ("deref") select i;

			IEnumerable<XElement> retfp =
				from i in rhs.Descendants ("ret-fp") select i;


			IEnumerable<XElement> rhsfunArg =
				from i in rhs.Descendants ("function-arg") select i;
			IEnumerable<XElement> rhsfuncRet =
				from i in rhs.Descendants ("function-return") select i;


			if (elementCount (lhsfpArg) > 0) {

				PointerPair left = parsePointerPair (lhsPointPair);
				PointerPair right = parsePointerPair (rhsPointPair);
				// The arg attribute of arg-fp gives the argument index stored in
				// FpWriteConstraint.
				int index = getResultFromNode (lhsfpArg, "arg");
				if (!result.Contains (new FpWriteConstraint (left, right, index))) {
					result.Add (new FpWriteConstraint (left, right, index));
				}
			} else if (elementCount (lhsPointPair) > 0) {
				// left may be null when the lhs lacks a var-address or var-offset; the read
				// constraints below receive it as it is.
				SymbolicNode left = parseReadLhs (lhsPointPair);

				// Within the read case the tests run in this order: lhs function-arg, lhs
				// function-return, rhs deref, rhs ret-fp. Any other flow becomes a
				// PointerPairReadConstraint.
				if (elementCount (lhsfunArg) > 0) {
					//get rightside name from xml
					int id = getResultFromNode (lhsfunArg, "function-uid");
					int argumentid = getResultFromNode (lhsfunArg, "argument");
					Interval emptyOffset = new Interval (int.MaxValue, int.MinValue);
					//if node is already in the list and functionparameter then object
					FunParameterNode paramNode = null;
					// This probe, with id 0 and the inverted emptyOffset, is used only to search
					// NodeList.
					FunParameterNode probe = new FunParameterNode (id, emptyOffset, argumentid, 0);
					if (NodeList.Contains(probe)) {						
						paramNode = (FunParameterNode)NodeList[NodeList.IndexOf(probe)];
					} else {
						//else new node and added to list
						paramNode = new FunParameterNode(id, emptyOffset, argumentid, nodeId++);
						NodeList.Add(paramNode);
					}
	
					//if constraint is already in the list then not added
					if (!result.Contains (new FiReadConstraint (left, paramNode))) {
						//else created and added
						result.Add (new FiReadConstraint (left, paramNode));
					}
				} else if (elementCount (lhsfuncRet) > 0) {
					
					// This is the same find-or-register step as for arguments, but the probe
					// carries only the function uid, because a return node takes no argument
					// number.
					int id = getResultFromNode (lhsfuncRet, "function-uid");
					FunReturnNode returnNode = null;
					Interval emptyOffset = new Interval (int.MaxValue, int.MinValue);

					FunReturnNode probe = new FunReturnNode (id, emptyOffset, 0);
	
					//if node is already in the list
					if (NodeList.Contains(probe)) {						
						returnNode = (FunReturnNode)NodeList[NodeList.IndexOf(probe)];
					} else {
						//else created and added
						returnNode = new FunReturnNode(id, emptyOffset, nodeId++);
						NodeList.Add(returnNode);
					}

					if (!result.Contains (new FrReadConstraint (left, returnNode))) {
						result.Add (new FrReadConstraint (left, returnNode));
					}
				} else if (elementCount (rhsDeref) > 0) {
					// A deref element on the rhs makes this a read through the rhs pointer pair.
					PointerPair right = parsePointerPair (rhsPointPair);
					if (!result.Contains (new DerefReadConstraint (left, right))) {
						result.Add (new DerefReadConstraint (left, right));
					}
				} else if (elementCount (retfp) > 0) {
					PointerPair right = parsePointerPair (rhsPointPair);
					if (!result.Contains (new RetfpReadConstraint (left, right))) {
						result.Add (new RetfpReadConstraint (left, right));
					}
				} else {
					PointerPair right = parsePointerPair (rhsPointPair);
					if (!result.Contains (new PointerPairReadConstraint (left, right))) {
						result.Add (new PointerPairReadConstraint (left, right));
					}
				}
			} else {
				// With no lhs pointer-pair, the constraint's target is a function parameter or
				// return node and its source is the rhs pointer pair.
				PointerPair right = parsePointerPair (rhsPointPair);

				// Here the function-arg is taken from the rhs, whereas the read case above takes
				// it from the lhs.
				if (elementCount (rhsfunArg) > 0) {
					//get rightside name from xml
					int id = getResultFromNode (rhsfunArg, "function-uid");
					int argumentid = getResultFromNode (rhsfunArg, "argument");
					//if node is already in the list and functionparameter then object
					FunParameterNode paramNode = null;

					Interval emptyOffset = new Interval (int.MaxValue, int.MinValue);
						
					FunParameterNode probe = new FunParameterNode (id, emptyOffset, argumentid, 0);
	
					if (NodeList.Contains(probe)) {						
						paramNode = (FunParameterNode)NodeList[NodeList.IndexOf(probe)];
					} else {
						//else new node and added to list
						paramNode = new FunParameterNode(id, emptyOffset, argumentid, nodeId++);
						NodeList.Add(paramNode);
					}
	
					//if constraint is already in the list then not added
					if (!result.Contains (new FiWriteConstraint (paramNode, right))) {
						//else created and added
						result.Add (new FiWriteConstraint (paramNode, right));
					}
				} else if (elementCount (rhsfuncRet) > 0) {
					int id = getResultFromNode (rhsfuncRet, "function-uid");
					FunReturnNode returnNode = null;
					Interval emptyOffset = new Interval (int.MaxValue, int.MinValue);

					FunReturnNode probe = new FunReturnNode (id, emptyOffset, 0);
						
					//if node is already in the list
					if (NodeList.Contains(probe)) {						
						returnNode = (FunReturnNode)NodeList[NodeList.IndexOf(probe)];
					} else {
						//else created and added
						returnNode = new FunReturnNode(id, emptyOffset, nodeId++);
						NodeList.Add(returnNode);
					}

					if (!result.Contains (new FrWriteConstraint (returnNode, right))) {
						result.Add (new FrWriteConstraint (returnNode, right));
					}
				}
			}
		}	        
		return result;
	}

	/// <summary>
	/// Lists the uid of each memory-element that has any function descendant, in document order.
	/// Uids are not deduplicated, and the same null and empty-string rules as parseXml apply.
	/// </summary>
	public List<int> getFunctionIDList(string xml, string name = "")    
	{
		List<int> result = new List<int> ();
		if (xml.Equals (string.Empty)) {
			return result;
		}
		XDocument xDoc = XDocument.Parse (xml);

		IEnumerable<XElement> memoryEleList =
			from i in xDoc.Descendants ("memory-element") select i;
		//add memory-elements to result
		foreach (XElement memoryEle in memoryEleList) {
			IEnumerable<XElement> functionList =
				from i in memoryEle.Descendants ("function") select i;

			if (functionList.Count () != 0) {
				// The uid comes from the memory-element's own uid attribute, not from the nested
				// function element.
				result.Add (Convert.ToInt32 (memoryEle.Attributes ("uid").Last ().Value));
			}
		} 
		return result;
	}

	/// <summary>
	/// Runs the same scan as getFunctionIDList, but selects memory-elements that contain an anchor
	/// descendant.
	/// </summary>
	public List<int> getResultAidList(string xml, string name = "")    
	{
		List<int> result = new List<int> ();
		if (xml.Equals (string.Empty)) {
			return result;
		}
		XDocument xDoc = XDocument.Parse (xml);

		IEnumerable<XElement> memoryEleList =
			from i in xDoc.Descendants ("memory-element") select i;
		//add memory-elements to result
		foreach (XElement memoryEle in memoryEleList) {
			IEnumerable<XElement> anchorList =
				from i in memoryEle.Descendants ("anchor") select i;

			if (anchorList.Count () != 0) {
				result.Add (Convert.ToInt32 (memoryEle.Attributes ("uid").Last ().Value));
			}
		} 
		return result;
	}

	/// <summary>
	/// Converts one interval-value element, mapping "-oo" and "+oo" to the int extremes just as
	/// parseOffset does.
	/// </summary>
	private Interval getInterval (XElement intervalValue)
	{
		string lower = intervalValue.Attributes ("lower-bound").Last ().Value;
		string upper = intervalValue.Attributes ("upper-bound").Last ().Value;		
		int lowerCast;
		if (lower.Equals ("-oo")) {
			lowerCast = int.MinValue;
		} else {
			lowerCast = Convert.ToInt32 (lower);
		}
						
		int upperCast;
		if (upper.Equals ("+oo")) {
			upperCast = int.MaxValue;
		} else {
			upperCast = Convert.ToInt32 (upper);
		}
		return new Interval (lowerCast, upperCast); 
	}

	/// <summary>
	/// Maps each memory-element uid to a size interval. The first interval recorded for a uid is
	/// kept and later ones are skipped, whether they come from the same element or from a later
	/// element with the same uid. Elements of none of the listed kinds get no entry.
	/// </summary>
	public Dictionary<int,Interval> getLocationDictionary(string xml, string name = "")
	{
		Dictionary<int,Interval> result = new Dictionary<int,Interval> ();
		if (xml.Equals (string.Empty)) {
			return result;
		}
		XDocument xDoc = XDocument.Parse (xml);
		
		IEnumerable<XElement> memoryEleList =
			from i in xDoc.Descendants ("memory-element") select i;
		//add memory-elements to result
		foreach (XElement memoryEle in memoryEleList) {
			// The uid is read before the kind checks, so an element without a uid attribute throws
			// even if it carries no size information.
			int memid = Convert.ToInt32(memoryEle.Attributes("uid").Last().Value);

			IEnumerable<XElement> mallocList =
				from i in memoryEle.Descendants ("malloc") select i;
			IEnumerable<XElement> globalList =
				from i in memoryEle.Descendants ("global-variable") select i;
			IEnumerable<XElement> localList =
				from i in memoryEle.Descendants ("local-variable") select i;
			IEnumerable<XElement> stringList =
				from i in memoryEle.Descendants ("string") select i;
			IEnumerable<XElement> unknownList =
				from i in memoryEle.Descendants ("unknown-location") select i;
			IEnumerable<XElement> externalList =
				from i in memoryEle.Descendants ("external-pointer") select i;

			// Within one element, sources are tried in this order: malloc interval-value, malloc
			// constant-value, then global, local and string size attributes, then unknown and
			// external locations. For example, a malloc with both an interval [8, 32] and a
			// constant 16 yields [8, 32].
			foreach (XElement malloc in mallocList) {
				IEnumerable<XElement> intervalValueList =
					from i in malloc.Descendants ("interval-value") select i;

				foreach(XElement intervalValue in intervalValueList){
					Interval interval = getInterval(intervalValue);
					if (!result.Keys.Contains(memid)) {
						result.Add(memid, interval);
					}
				}
				IEnumerable<XElement> sizeList =
					from i in malloc.Descendants ("constant-value") select i;

				foreach(XElement sizeValue in sizeList){
					// Constant values without a value attribute are skipped rather than throwing.
					if(sizeValue.Attributes("value").Count() != 0){
						int size = Convert.ToInt32(sizeValue.Attributes("value").Last().Value);
						Interval sizeInterval =
							new Interval(size, size);
						if(!result.Keys.Contains(memid)){
							result.Add (memid, sizeInterval);
						} 
					}
				}
			}

			foreach (XElement global in globalList) {
				// Global, local and string entries count only when they carry a size attribute;
				// size="12" gives Interval(12, 12).
				if (global.Attributes ("size").Count () != 0) {
					int sizeValue = Convert.ToInt32 (global.Attributes ("size").Last ().Value);
					Interval sizeInterval =
						new Interval (sizeValue, sizeValue);
					if (!result.Keys.Contains (memid)) {
						result.Add (memid, sizeInterval);
					}
				}
			}

			foreach (XElement local in localList) {
				if (local.Attributes ("size").Count () != 0) {
					int sizeValue = Convert.ToInt32 (local.Attributes ("size").Last ().Value);
					Interval sizeInterval =
						new Interval (sizeValue, sizeValue);
					if (!result.Keys.Contains (memid)) {
						result.Add (memid, sizeInterval);
					}
				}
			}

			foreach (XElement stringValue in stringList) {
				if (stringValue.Attributes ("size").Count () != 0) {
					int sizeValue = Convert.ToInt32 (stringValue.Attributes ("size").Last ().Value);
					Interval sizeInterval =
						new Interval (sizeValue, sizeValue);
					if (!result.Keys.Contains (memid)) {
						result.Add (memid, sizeInterval);
					}
				}
			}

			foreach (XElement unknown in unknownList) {
				// Unknown and external locations get the full range Interval(int.MinValue,
				// int.MaxValue), but only when nothing earlier has already filled the uid.
				Interval sizeInterval =
					new Interval (int.MinValue, int.MaxValue);
				if (!result.Keys.Contains (memid)) {
					result.Add (memid, sizeInterval);
				}
			}

			foreach (XElement externalPointer in externalList) {
				Interval sizeInterval =
					new Interval (int.MinValue, int.MaxValue);
				if (!result.Keys.Contains (memid)) {
					result.Add (memid, sizeInterval);
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Loads folder plus fileName by plain concatenation, so folder needs its trailing separator.
	/// The returned text is the document re-serialized by XDocument.ToString, not the file's exact
	/// bytes.
	/// </summary>
	public string getXmlString(string fileName, string folder = "/Users/analyst/Documents/Samples/XML Examples/")
	{
		XDocument doc;
		try {
			doc = XDocument.Load (folder + fileName);
			return doc.ToString ();
		} catch (FileNotFoundException ex) {
			Console.WriteLine ("{0}", ex.Message);
			return null;
		}
	
	}

	/// <summary>
	/// Converts one bound string: "-oo" becomes int.MinValue, "+oo" becomes int.MaxValue, and
	/// anything else goes through Convert.ToInt32, which throws FormatException on non-numeric
	/// text.
	/// </summary>
	private int toIntValue (string value)
	{
		if (value.Equals ("-oo")) {
			return int.MinValue;
		} 

		if (value.Equals ("+oo")) {
			return int.MaxValue;
		}

		return Convert.ToInt32 (value);
	}
	//only for ***one***interval-value element!!
	//If no interval-value found, return an empty interval (though not possible since every node has an interval)
	private Interval getIntervalFrom(IEnumerable<XElement> intervalElement){
		// For example, lower-bound "0" and upper-bound "+oo" give Interval(0, int.MaxValue).
		foreach (XElement node in intervalElement) {
			return new Interval (toIntValue(node.Attributes("lower-bound").Last().Value)
			                     , toIntValue(node.Attributes("upper-bound").Last().Value));
		}

		//should not go to here!
		return new Interval(int.MaxValue, int.MinValue);
	}

	//look for child element adn return correct node by the child element
	public Node getNodeFrom(IEnumerable<XElement> side){
		// Every query below searches the descendants of the whole side sequence rather than just
		// the current element. Kind precedence is var-address, function-arg, function-return, then
		// global-memory-location. A match returns on the first pass; with none of them, null is
		// returned.
		foreach(XElement IOPair in side){
			IEnumerable<XElement>varAddress =
				from i in side.Descendants("var-address") select i;
			IEnumerable<XElement>globalMem =
				from i in side.Descendants("global-memory-location") select i;
			IEnumerable<XElement>funcArg =
				from i in side.Descendants("function-arg") select i;
			IEnumerable<XElement>funcReturn =
				from i in side.Descendants("function-return") select i;

			IEnumerable<XElement>interval =
				from i in side.Descendants("interval-value") select i;

			// The offset comes from the first interval-value under side, or the inverted
			// (MaxValue, MinValue) interval when there is none.
			Interval offset = getIntervalFrom(interval);
			//is var node
			if(varAddress.Count() != 0){
				int varUid = getResultFromNode(varAddress, "uid");
				// Each call makes a new node and consumes a nodeId without consulting or updating
				// NodeList, so the same variable seen twice gets two distinct nodes with different
				// ids.
				return new SymbolicNode(varUid, offset, nodeId++);
			//is function argument
			}else if(funcArg.Count() != 0){
				int functionUid = getResultFromNode(funcArg,"function-uid");
				int argument = getResultFromNode(funcArg, "argument");
				
				return new FunParameterNode(functionUid, offset, argument, nodeId++);
			//is function return
			}else if (funcReturn.Count () != 0) {
				int functionUid = getResultFromNode(funcReturn, "function-uid");

				return new FunReturnNode(functionUid, offset, nodeId++);
			//is marked loc
			}else if(globalMem.Count() != 0){
				int locUid = getResultFromNode(globalMem, "uid");
				
				return new LocNode(locUid, offset, nodeId++);
				
			}
		}	
		return null;
	}

	//side should be left or right
	public Arc getArcFrom(XElement arc){
		// All left and all right descendants are collected. Either end of the Arc may be null when
		// getNodeFrom finds no recognized node.
		IEnumerable<XElement> left =
			from i in arc.Descendants ("left") select i;
		IEnumerable<XElement> right =
			from i in arc.Descendants ("right") select i;

		return new Arc(getNodeFrom(left), getNodeFrom(right));
	}

	public static string getHTTP( string url = "http://en.csharp-online.net/" ) {
		// Returns string.Empty for any url and makes no request.
		return string.Empty;
	}

	/// <summary>
	/// Returns the text between the two characters after the first ':' that follows seek and the
	/// next "\"," (or "\"}" when there is none). For example, with seek "dictionary", the input "dictionary":"ab\nc", gives ab,
	/// then a newline, then c. Returns an empty string when seek is absent.
	/// </summary>
	public static string getElement( string json, string seek = "dictionary" ) {
		// The first occurrence of seek anywhere in the text is used, even inside another key or
		// value.
		int start = json.IndexOf( seek );

		if ( start == -1 ) {
			return string.Empty;
		}
		
		start = json.IndexOf( ":", start );
		// When neither terminator follows, end stays -1 and Substring throws
		// ArgumentOutOfRangeException.
		int end = json.IndexOf( "\",", start );
		// The last value of an object is followed by "\"}" instead.
		if ( end == -1 ) {
			end = json.IndexOf( "\"}", start );
		}
		// start + 2 skips the colon and the opening quote that follows it.
		string value = json.Substring( start + 2, end - start - 2 );
		// Only the \n and \" escapes are undone; other escapes such as \t stay as written.
		value=value.Replace("\\n", "\n");
		value=value.Replace("\\\"", "\"");
		return value;
	}

	public static string[] getLevels ()
	{
		// Always returns a new empty array.
		return new string[0];
	}
	
}
