/*
 * Starts the game fresh, dumps the screen after "frames 1" to see the loader's uplink text, then
 * after 15 seconds checks that the Earth station screen is up.
 */
using Xunit;

namespace Game.Tests
{
	public class StartTests
	{
		[Fact]
		public void LoaderReachesEarthStationWithDatabaseRead()
		{
			string[] screens = Player.Play("frames 1; screen; wait 15; screen").Split("== ");
			Assert.Contains("UPLINKING TO SOURCE", screens[1]);
			Assert.StartsWith("MissionSelection", screens[2]);
			Assert.Contains("LAUNCH NEW MISSION", screens[2]);
			Assert.Contains("(View help graphics)", screens[2]);
		}
	}
}
