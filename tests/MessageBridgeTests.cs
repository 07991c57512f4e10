using System;
using VuSb.WindowBridge;
using Xunit;

namespace VuSb.Tests
{
	public class MessageBridgeTests
	{
		[Fact]
		public void ReadAndWriteReturnZeroBeforeConnect()
		{
			// A new application domain holds MessageBridge as it is before any Connect; VU, running on
			// handle 0, would answer if they sent anything.
			using (new Vu("x=7"))
			{
				AppDomain domain = AppDomain.CreateDomain("before Connect", null, AppDomain.CurrentDomain.SetupInformation);
				domain.DoCallBack(ReadAndWrite);
				Assert.Equal("0 0", domain.GetData("answers"));
				AppDomain.Unload(domain);
			}
		}

		/// <summary>
		/// This runs inside the new domain, so it returns both answers through SetData as one text,
		/// read first, then write.
		/// </summary>
		static void ReadAndWrite() =>
			AppDomain.CurrentDomain.SetData("answers", MessageBridge.Read("x") + " " + MessageBridge.Write("x", 1));

		[Fact]
		public void ConnectFindsVuOnlyWhileItRuns()
		{
			using (new Vu())
				Assert.Equal("0", (string)MessageBridge.Connect());
			Assert.Equal("-1", (string)MessageBridge.Connect());
		}

		[Fact]
		public void ReadGivesWhatWriteSent()
		{
			using (new Vu())
			{
				MessageBridge.Connect();
				// Once connected, Write answers "1", where it answered 0 before Connect.
				Assert.Equal("1", (string)MessageBridge.Write("x", 2.5));
				Assert.Equal("2.5", (string)MessageBridge.Read("x"));
				Assert.Equal("0", (string)MessageBridge.Read("nothing"));
			}
		}
	}
}
