/*
 * Checks the tank against a separate VU process: each test starts a fresh Vu, calls Tank.Start,
 * then reads back the VU items the tank commands wrote through MessageBridge.
 */
using System.Linq;
using VuSb.WindowBridge;
using Xunit;

namespace VuSb.Tests
{
	using Tank = VuSb.Tank.Tank;

	public class TankTests
	{
		/// <summary>
		/// Wheel-major order, so Wheels() lists av then ar for each wheel in turn.
		/// </summary>
		static readonly string[] WheelSettings =
			(from wheel in new[] { "ravd", "ravg", "rard", "rarg" } from setting in new[] { "av", "ar" } select "tank\\" + wheel + "\\" + setting).ToArray();

		/// <summary>What VU holds for ravd av, ravd ar, ravg av, ravg ar, rard av, rard ar, rarg av and rarg ar.</summary>
		static string Wheels() => string.Join(" ", WheelSettings.Select(setting => MessageBridge.Read(setting)));

		[Fact]
		public void StartConnectsAndStopsEveryWheel()
		{
			// Presetting every setting to 4 makes the zeros prove that Start reset them.
			using (new Vu(WheelSettings.Select(setting => setting + "=4").ToArray()))
			{
				Tank.Start();
				Assert.Equal("0 0 0 0 0 0 0 0", Wheels());
			}
		}

		[Fact]
		public void MovePutsTheSpeedOnEveryAvWithinTheLimit()
		{
			using (new Vu())
			{
				Tank.Start();
				Tank.Move(3);
				Assert.Equal("3 0 3 0 3 0 3 0", Wheels());
				// Out-of-limit speeds must leave the earlier 3s unchanged.
				Tank.Move(6);
				Tank.Move(-6);
				Assert.Equal("3 0 3 0 3 0 3 0", Wheels());
			}
		}

		[Fact]
		public void TurnDrivesTheSidesOppositeWaysWithinTheLimit()
		{
			using (new Vu())
			{
				Tank.Start();
				Tank.Turn(2);
				// Right wheels take -2 on av, left wheels -2 on ar.
				Assert.Equal("-2 0 0 -2 -2 0 0 -2", Wheels());
				Tank.Turn(6);
				Tank.Turn(-6);
				Assert.Equal("-2 0 0 -2 -2 0 0 -2", Wheels());
			}
		}

		[Fact]
		public void FireSetsFire()
		{
			using (new Vu())
			{
				Tank.Start();
				Tank.Fire();
				Assert.Equal("1", (string)MessageBridge.Read("fire"));
			}
		}

		[Fact]
		public void AngleNorthSouthAndEastWestComeFromVu()
		{
			using (new Vu("x=12", "z=-3", "ry=90"))
			{
				Tank.Start();
				// Traced: ry=90 gives angle 90, x=12 gives NorthSouth -12, z=-3 gives EastWest -3.
				Assert.Equal("90 -12 -3", Tank.Angle() + " " + Tank.NorthSouth() + " " + Tank.EastWest());
			}
		}
	}
}
