using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Xunit;

namespace Game.Tests
{
	public class SolverTests
	{
		[Fact]
		public void BankLoopSolvesLevelAndReportsAnchors()
		{
			string levels = Path.Combine(AppContext.BaseDirectory, "Levels");
			string instance = File.ReadAllText(Path.Combine(levels, "dd377552364c510ba1b1ab96.xml"));
			string dictionary = File.ReadAllText(Path.Combine(levels, "dictionary.xml"));

			GameModel model = new GameModel(instance, dictionary, string.Empty);

			// The body of the solve loop in GameMaster.Update (GameMaster.cs:186-201), which is
			// inline in a private MonoBehaviour method. The pass cap is the test's own: the game
			// has none, and a level that never settles would hang the run.
			int passes = 0;
			while (!model.isSolved() && passes < 100)
			{
				passes++;
				foreach (Constraint con in model.ConstraintList)
				{
					if (con.satisfied(model.PointsToGraph, model.FunctionIDList, model.NodeList).Count > 0)
					{
						List<Node> addNodes = con.newNodes(model.PointsToGraph, model.FunctionIDList, model.NodeList);
						model.NodeList.AddRange(addNodes);
						List<Arc> addArcs = con.arcsAdded(model.PointsToGraph, model.FunctionIDList, model.NodeList);
						foreach (Arc newArc in addArcs)
						{
							model.PointsToGraph.Add(newArc);
						}
					}
				}
			}

			Assert.True(model.isSolved());
			Assert.Equal(0, model.initialPointsToGraph(string.Empty));

			string[] anchors = XDocument.Parse(model.xmlStringSolution()).Root
				.Elements("anchor-value").Select(e => e.ToString()).ToArray();
			Assert.Equal(new[]
			{
				"<anchor-value uid=\"11\" offset-lb=\"8\" offset-ub=\"8\" size-lb=\"24\" size-ub=\"24\" />",
				"<anchor-value uid=\"12\" offset-lb=\"0\" offset-ub=\"0\" size-lb=\"32\" size-ub=\"64\" />",
				"<anchor-value uid=\"13\" offset-lb=\"0\" offset-ub=\"0\" size-lb=\"32\" size-ub=\"64\" />",
			}, anchors);
		}

		[Fact]
		public void OfflineDriverPrintsConstraintsSolvedArcsAndSolution()
		{
			StringWriter output = new StringWriter();
			TextWriter console = Console.Out;
			Console.SetOut(output);
			try
			{
				MethodInfo driver = typeof(GameModel).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
				driver.Invoke(null, new object[] { new[] { Path.Combine(AppContext.BaseDirectory, "Levels") } });
			}
			finally
			{
				Console.SetOut(console);
			}
			string text = output.ToString();
			Assert.Contains("alpha0:a11", text);
			Assert.Contains("Arcs Added", text);
			Assert.Contains("a13,[0,0]->loc400,[0,0]", text);
			Assert.Contains("<anchor-value uid=\"12\" offset-lb=\"0\" offset-ub=\"0\" size-lb=\"32\" size-ub=\"64\" />", text);
			Assert.EndsWith("Done" + Environment.NewLine, text);
		}
	}
}
