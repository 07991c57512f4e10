// Does what Small Basic does for a program that drives the tank: calls the extension and shows the results.
using System;
using Tank = VuSb.Tank.Tank;

static class Program
{
	static void Main()
	{
		Tank.Start();
		Tank.Move(3);
		Tank.Turn(2);
		Tank.Fire();
		Console.WriteLine("Angle: " + Tank.Angle());
		Console.WriteLine("NorthSouth: " + Tank.NorthSouth());
		Console.WriteLine("EastWest: " + Tank.EastWest());
	}
}
