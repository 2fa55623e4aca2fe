/*
 * Runs the model's offline driver, GameModel's non-public static Main, on the Levels folder in the
 * test's base directory, capturing the console in a StringWriter. The output is then checked for a
 * constraint, the added arcs, an anchor-value element and the closing "Done" line.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace Game.Tests
{
	public class SolverTests
	{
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
				// The real console is restored even if the driver throws, so later tests do not
				// write into this buffer.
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
