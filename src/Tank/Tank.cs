/*
 * Lets Small Basic programs drive a tank in VU through MessageBridge: Start connects and stops the
 * tank, Move, Turn and Fire write named items, and Angle, NorthSouth and EastWest read values
 * back. Start should run first, because MessageBridge sends nothing and reads return 0 until
 * Connect succeeds.
 */
using System.Windows.Forms;
using VuSb.WindowBridge;
using Microsoft.SmallBasic.Library;

namespace VuSb.Tank
{
	[SmallBasicType]
	public static class Tank
	{
        public static void Start()
        {
            // Connect returns 0 on success, and Move(0) then zeroes every wheel output.
            if (VuSb.WindowBridge.MessageBridge.Connect() != 0)      //VuSb is project name 
                MessageBox.Show("Can't connect to VU, please launch VU\nImpossible de se connecter à VU, lancez VU svp",
                      "Tank", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            else {Move(0);}
        } 

  		public static void Fire() 
		{ 
			VuSb.WindowBridge.MessageBridge.Write("fire",1);    
        }

		public static Primitive Angle()
		{
			return MessageBridge.Read("ry");
		}
		public static Primitive NorthSouth()
        {
			return (-MessageBridge.Read("x"));
		}

		public static Primitive EastWest()
       		{
			return MessageBridge.Read("z");
		}

		public static void Move(Primitive speed)
		{
			// Speeds outside -5 to 5 are ignored, so Move(6) leaves the wheels unchanged.
			if(speed < -5  || speed > 5) return;   //speed limit

			MessageBridge.Write("tank\\ravd\\av", speed);
			MessageBridge.Write("tank\\ravd\\ar", 0);
			MessageBridge.Write("tank\\ravg\\av", speed);
			MessageBridge.Write("tank\\ravg\\ar", 0);

			MessageBridge.Write("tank\\rard\\av", speed);
			MessageBridge.Write("tank\\rard\\ar", 0);
			MessageBridge.Write("tank\\rarg\\av", speed);
			MessageBridge.Write("tank\\rarg\\ar", 0);
		}

		public static void Turn(Primitive speed)
		{
			if(speed < -5  || speed > 5) return;

			// The d items get -speed on av and the g items get -speed on ar, with the other item
			// of each pair set to 0.
			MessageBridge.Write("tank\\ravd\\av", -speed);
			MessageBridge.Write("tank\\ravd\\ar", 0);
			MessageBridge.Write("tank\\ravg\\av", 0);
			MessageBridge.Write("tank\\ravg\\ar", -speed);

			MessageBridge.Write("tank\\rard\\av", -speed);
			MessageBridge.Write("tank\\rard\\ar", 0);
			MessageBridge.Write("tank\\rarg\\av", 0);
			MessageBridge.Write("tank\\rarg\\ar", -speed);
		}
	}
}
