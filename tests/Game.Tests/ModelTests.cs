/*
 * Exercises the level model directly, without launching the game: value equality and hashing,
 * target lookup over an arc list, parsing constraint XML, node creation by star-write and memcpy
 * constraints, similarity search over a points-to graph, and the text splicing that converts
 * writes, banks levels and reads JSON string fields. Two helpers build the fixtures that most
 * tests share. Pair makes a pointer pair whose offset interval is a single point. PointerPairXml
 * emits a pointer pair to a global memory location with a zero constant offset. The banking test
 * writes static fields of GameInstance and empties them again in a finally block.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Xunit;

namespace Game.Tests
{
	/// The level model on its own: its values, constraints and the text it splices.
	public class ModelTests
	{
		/// <summary>
		/// Both interval bounds take the same offset, so offset 0 gives [0,0], the form the
		/// constraint and node strings asserted below print.
		/// </summary>
		static PointerPair Pair(Address address, int offset) { return new PointerPair(address, new Interval(offset, offset)); }

		/// <summary>
		/// The uid becomes the location number once parsed: uid 500 shows up as loc500 in the
		/// constraint strings expected by the two-parameter test.
		/// </summary>
		static string PointerPairXml(int uid) { return "<pointer-pair><address-component><global-memory-location uid=\"" + uid + "\"/></address-component>"
			+ "<offset-component><constant-value value=\"0\"/></offset-component></pointer-pair>"; }

		[Fact]
		public void EqualValuesCompareAndHashEqual()
		{
			// The two sets hold the same pairs in opposite order, so LinerExpression equality must
			// not depend on insertion order; the comparer decides which pairs each set treats as
			// the same.
			HashSet<CoefNumVarPair> first = new HashSet<CoefNumVarPair>(new CoefNumVarPairComparer()) { new CoefNumVarPair(1, new NumericalVar(7)), new CoefNumVarPair(2, new NumericalVar(8)) };
			HashSet<CoefNumVarPair> second = new HashSet<CoefNumVarPair>(new CoefNumVarPairComparer()) { new CoefNumVarPair(2, new NumericalVar(8)), new CoefNumVarPair(1, new NumericalVar(7)) };
			Assert.True(new LinerExpression(first, 4).Equals(new LinerExpression(second, 4)));
			Assert.Contains(new ConstantValue(3), new List<OffsetExpr> { new ConstantValue(3) });
			Assert.Contains(Pair(new Loc(100), 0), new HashSet<PointerPair> { Pair(new Loc(100), 0) });
			// The two symbolic nodes differ only in their last constructor argument, 1 against 2,
			// so Contains succeeding shows Synergy equality and hashing ignore it.
			Assert.Contains(new Synergy(new SymbolicNode(5, new Interval(0, 0), 1), new List<Node>()), new HashSet<Synergy> { new Synergy(new SymbolicNode(5, new Interval(0, 0), 2), new List<Node>()) });

			Node address = new AddressNode(5, new Interval(0, 0), 1);
			Node synergy = new NonLocSynergyNode(6, new Interval(0, 0), 2);
			Node target = new LocNode(100, new Interval(0, 0), 3);
			// Each source has exactly one arc, to target, so both directTargets calls must return
			// that single node, whether the source is an address node or a non-loc synergy node.
			List<Arc> graph = new List<Arc> { new Arc(address, target), new Arc(synergy, target) };
			Assert.Equal(new[] { target }, address.directTargets(graph));
			Assert.Equal(new[] { target }, synergy.directTargets(graph));
		}

		[Fact]
		public void WritesToTwoParametersAreBothKept()
		{
			// string.Format fills {0} with the parameter index; the two writes differ only there,
			// and both constraints, fp0 then fp1, must come back in document order.
			string write = "<pointer-flow><lhs><arg-fp arg=\"{0}\"/>" + PointerPairXml(500) + "</lhs><rhs>" + PointerPairXml(100) + "</rhs></pointer-flow>";
			string level = "<upsio-pointer-constraints>" + string.Format(write, 0) + string.Format(write, 1) + "</upsio-pointer-constraints>";
			Assert.Equal(new[] { "gamma:fp0(loc500,[0,0])<-(loc100,[0,0])", "gamma:fp1(loc500,[0,0])<-(loc100,[0,0])" },
				new GameModel(level, "", "").ConstraintList.Select(c => c.ToString()));
		}

		[Fact]
		public void ALocationMadeInOneStepIsMadeOnce()
		{
			// a1 points to loc100 and loc200, and each of those points on to a symbol.
			List<Node> nodes = new List<Node> { new SymbolicNode(1, new Interval(0, 0), 1), new LocNode(100, new Interval(0, 0), 2), new LocNode(200, new Interval(0, 0), 3),
				new SymbolicNode(8, new Interval(0, 0), 4), new SymbolicNode(9, new Interval(0, 0), 5) };
			List<Arc> graph = new List<Arc> { new Arc(nodes[0], nodes[1]), new Arc(nodes[0], nodes[2]), new Arc(nodes[1], nodes[3]), new Arc(nodes[2], nodes[4]) };
			// *a1 <- loc300: both locations a1 points to get an arc to one new loc300.
			Assert.Equal(new[] { "loc300,[0,0]" }, new StarWriteConstraint(Pair(new SymbolicVar(1), 0), Pair(new Loc(300), 0)).newNodes(graph, new List<int>(), nodes).Select(n => n.ToString()));
			// memcpy(loc400, a1, 0): both copied arcs start at one new loc400.
			Assert.Equal(new[] { "loc400,[0,0]" }, new MemcpyWriteConstraint(Pair(new Loc(400), 0), Pair(new SymbolicVar(1), 0), new Interval(0, 0)).newNodes(graph, new List<int>(), nodes).Select(n => n.ToString()));
		}

		[Fact]
		public void SimilarSymbolsAreFound()
		{
			// Both {0} slots take the same uid, so string.Format(read, 1) yields a read whose
			// address and offset are both uid 1, which parses to node a1; uid 2 gives a2.
			string read = "<pointer-flow><lhs><pointer-pair><address-component><var-address uid=\"{0}\"/></address-component><offset-component><var-offset uid=\"{0}\"/></offset-component></pointer-pair></lhs>"
				+ "<rhs>" + PointerPairXml(100) + "</rhs></pointer-flow>";
			GameInstance level = new GameInstance("<upsio-pointer-constraints>" + string.Format(read, 1) + string.Format(read, 2) + "</upsio-pointer-constraints>", "", "");
			Node a1 = level.NodeList.First(n => n.ToString().StartsWith("a1,"));
			Node a2 = level.NodeList.First(n => n.ToString().StartsWith("a2,"));
			Node loc100 = level.NodeList.First(n => n.ToString().StartsWith("loc100,"));
			// The parsed graph is replaced outright, so a1 and a2 each have one arc, both to
			// loc100.
			level.PointsToGraph = new List<Arc> { new Arc(a1, loc100), new Arc(a2, loc100) };
			// The result holds only a2, mapped to 100; a1, the node asked about, is not listed.
			Assert.Equal(new Dictionary<long, int> { { a2.getID(), 100 } }, level.findSimilarNodes(a1.getID(), 50));
		}

		[Fact]
		public void SplicedLevelTextStaysWellFormed()
		{
			string write = "<upsio-pointer-constraints><write><lhs>" + PointerPairXml(100) + "</lhs><rhs>" + PointerPairXml(200) + "</rhs></write></upsio-pointer-constraints>";
			// Parsing the converted text with XElement fails the test if the splice broke the XML;
			// then only the memcpy children's names and their order are checked.
			XElement memcpy = XElement.Parse(GameInstance.convertWriteToMemcpy(write)).Element("memcpy");
			Assert.Equal(new[] { "target", "source", "length" }, memcpy.Elements().Select(e => e.Name.LocalName));

			// Two levels banked: the second one's graph joins the first one's.
			string instance = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<upsio-pointer-constraints>\n" + PointerPairXml(1) + "\n </upsio-pointer-constraints>\n";
			string dictionary = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<uid-dictionary>\n</uid-dictionary>\n";
			string graph = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<points-to-graph>\n<arc uid=\"{0}\"/>\n</points-to-graph>\n";
			try
			{
				// Banking the same instance and dictionary three times leaves one instance; only
				// the graphs differ.
				GameInstance.bankGameStrings(instance, dictionary, string.Format(graph, 1));
				GameInstance.bankGameStrings(instance, dictionary, string.Format(graph, 2));
				// The third call banks an empty graph, which must add no arc and drop none of
				// those already banked.
				GameInstance.bankGameStrings(instance, dictionary, "<points-to-graph />\n");
				// Parsing starts at the first newline, past the banked text's first line; the uids
				// come out 2 then 1, so the arcs of a later bank come first.
				Assert.Equal(new[] { "2", "1" }, XElement.Parse(GameInstance.bankResultXml.Substring(GameInstance.bankResultXml.IndexOf('\n'))).Elements("arc").Select(a => (string)a.Attribute("uid")));
			}
			finally
			{
				// The bank is static state shared by every test in the process, so it is cleared
				// even when an assertion above fails.
				GameInstance.bankGameInstanceXml = GameInstance.bankDictionaryXml = GameInstance.bankResultXml = string.Empty;
			}

			// The level parser's and the room's reading of a JSON string value that ends its object.
			string sample = "{\"name\":\"demo\",\"dictionary\":\"<d a=\\\"1\\\"/>\"}";
			// XmlParser is looked up by name in GameModel's assembly, and getElement is then
			// invoked as a static method, hence the null target.
			MethodInfo getElement = typeof(GameModel).Assembly.GetType("XmlParser").GetMethod("getElement");
			// The value ends right before the object's closing brace and holds escaped quotes;
			// both readers must unescape them and stop at the closing quote.
			Assert.Equal("<d a=\"1\"/>", getElement.Invoke(null, new object[] { sample, "dictionary" }));
			Assert.Equal("<d a=\"1\"/>", Solver.getElement(sample, "dictionary"));
		}
	}
}
