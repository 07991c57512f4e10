using System;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)] // one VU runs at a time

namespace VuSb.Tests
{
	/// <summary>The VU stand-in built beside the tests, running until disposed.</summary>
	sealed class Vu : IDisposable
	{
		readonly Process process;

		/// <summary>Starts VU with items given as item=value and waits until its windows are open.</summary>
		public Vu(params string[] items)
		{
			process = Process.Start(new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "vu"), string.Join(" ", items))
				{ UseShellExecute = false, RedirectStandardOutput = true });
			while (!process.StandardOutput.ReadLine().StartsWith("VU ready")) { }
		}

		public void Dispose()
		{
			process.Kill();
			process.WaitForExit();
		}
	}
}
