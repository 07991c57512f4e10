using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.SmallBasic.Library;

namespace VuSb.WindowBridge
{
	[SmallBasicType]
	public static class MessageBridge
	{
        /// <summary>
        /// Window handle set by Connect; Read and Write return 0 without sending anything while it
        /// is 0.
        /// </summary>
        static int  hwndvu;

        //SendMessage(), GlobalAddAtom.... refer to Winapi (built-in dll)        
		[DllImport("User32.dll")]                                                         //Winapi Attribute and call
		static extern uint SendMessage(int hWnd, int Msg, uint wParam, uint lParam); //internal call to SendMessage function, hidden

		[DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]   //Winapi Attribute and call
		static extern short GlobalAddAtom(string atomName); //internal call to GlobalAddAtom function, hidden

		[DllImport("kernel32.dll", SetLastError = true)]   //Winapi Attribute and call
		static extern int GlobalGetAtomNameW(short Atom, out string Buf, int Size);  //internal call to GlobalGetAtomNameW function, hidden

		[DllImport("kernel32.dll", ExactSpelling = true, CharSet = CharSet.Auto)]   //Winapi Attribute and call
		static extern short GlobalDeleteAtom(short atom);  //internal call to GlobalDeleteAtom function, hidden

		[DllImport("kernel32.dll", ExactSpelling = true,CharSet = CharSet.Auto)]   //Winapi Attribute and call
		static extern uint GetTickCount();    //internal call to GetTickCount function, hidden

        //Connect function
        //uses System.Diagnostics.Process to find every VU process (vu,vud,vup,vupd,vui,vuid)
        //message between VU and Colobot with explicit numbers
		public static Primitive Connect()  
		{
			int found = 0;

			System.Diagnostics.Process[] list;     //array of process object

			uint lng;uint i;
			list = Process.GetProcessesByName("vu");
            lng = (uint)list.Length;
			if (lng > 0)
				for (uint I = 0; I < lng; I++)
					{
                    // A process without a main window gives a zero handle here; that window is
                    // then skipped because the probe does not return 4567.
                    hwndvu=(int)list[I].MainWindowHandle; //configure variable hwndvu
					
					// A window counts as VU only if message 0x0400 (WM_USER) with wParam 1234
					// returns 4567; the reply to 1235 then replaces hwndvu as the handle used from
					// here on.
					if (SendMessage(hwndvu, 0x0400, 1234, 0) == 4567) {   //answer 4567 from VU observer
                        {hwndvu = (int)SendMessage(hwndvu, 0x0400, 1235, 0);         //send message to VU
                        found = 1;}
                        break;  // the first window that answers is kept, later ones are not probed
                    };
                }

			// Each later process name is probed only if no earlier one answered, so the order vu,
			// vud, vup, vupd, vui, vuid sets the preference.
			list = Process.GetProcessesByName("vud");
			if (found == 0) {lng = (uint)list.Length;           
				if (lng > 0)
               	 	for (uint I = 0; I < lng; I++)
                       	{ 
                        hwndvu=(int)list[I].MainWindowHandle; 
					
                    	if (SendMessage(hwndvu, 0x0400, 1234, 0) == 4567)    
                       		{
                        	hwndvu = (int)SendMessage(hwndvu, 0x0400, 1235, 0);         //send message to VU
                        	found = 1;
                        	break;
                       		}  
                   		}
				}

			list = Process.GetProcessesByName("vup");
			if (found == 0) {lng = (uint)list.Length;
			   if (lng > 0)
				    for (uint I = 0; I < lng; I++)
					    { 
                        hwndvu=(int)list[I].MainWindowHandle; 
					
					    if (SendMessage(hwndvu, 0x0400, 1234, 0) == 4567)    
 						   {
                            hwndvu = (int)SendMessage(hwndvu, 0x0400, 1235, 0);         //send message to VU
                            found = 1;
                            break;
						   }  
                    }
			}

			list = Process.GetProcessesByName("vupd");
			if (found == 0) {lng = (uint)list.Length;
			   if (lng > 0)
				    for (uint I = 0; I < lng; I++)
					    { 
                        hwndvu=(int)list[I].MainWindowHandle; 
					
					    if (SendMessage(hwndvu, 0x0400, 1234, 0) == 4567)    
						    {
                            hwndvu = (int)SendMessage(hwndvu, 0x0400, 1235, 0);         //send message to VU
                            found = 1;
                            break;
                        	}  
					    }
			}

			list = Process.GetProcessesByName("vui");
			if (found == 0) {lng = (uint)list.Length;
			   if (lng > 0)
				    for (uint I = 0; I < lng; I++)
					    { 
                        hwndvu=(int)list[I].MainWindowHandle; 
					
					    if (SendMessage(hwndvu, 0x0400, 1234, 0) == 4567)    
						    {
                            hwndvu = (int)SendMessage(hwndvu, 0x0400, 1235, 0);         //send message to VU
                            found = 1;
                            break;
                        	}  
					    }
			}

			list = Process.GetProcessesByName("vuid");
			if (found == 0) {lng = (uint)list.Length;
			   if (lng > 0)
				    for (uint I = 0; I < lng; I++)
					    { 
                        hwndvu=(int)list[I].MainWindowHandle; 
					
					    if (SendMessage(hwndvu, 0x0400, 1234, 0) == 4567)    
						    {
                            hwndvu = (int)SendMessage(hwndvu, 0x0400, 1235, 0);         //send message to VU
                            found = 1;
                            break;
                         	} 
					    }
			}
					
			if (found == 1) 
            {
                i=GetTickCount();
                // Busy-waits about 100 ms before polling; the tick difference stays correct across
                // GetTickCount wraparound because it is unsigned.
                do {} while (GetTickCount() - i <= 100);

                i=GetTickCount();
				// Polls with wParam 2345 until VU answers 9876 or about 5 s pass; only that answer
				// makes Connect return 0.
				do {  
                    if (SendMessage(hwndvu, 0x0400, 2345, 0) == 9876) 
					return 0;
				} while (GetTickCount() - i <= 5000);
            }
            // Returns -1 both when no process answered and when the ready poll timed out.
            hwndvu = 0;  // so that Read and Write send nothing after a failed Connect
            return -1;
		}

        //Read function: asks VU for the value of an item through a global atom
        public static Primitive Read(Primitive item)
        {
            String str;
            uint a;
            float f;

            if (hwndvu == 0) return 0;
            str = item;
            unsafe                                                       //unsafe code mode is required to manipulate memory adresses    
            {
                // The item name travels as a global atom because a window message carries only two
                // integers; the atom id goes in lParam.
                short atom = GlobalAddAtom(str);                         // GlobalAtom is a trick to organize exchange of information between Small Basic and VU
                // GlobalAddAtom returns 0 on failure, so Read reports 0 and sends nothing.
                if (atom == 0) return 0;
                a = SendMessage(hwndvu, 0x0400, 256, (uint)atom);   // message to VU 
                // The atom is deleted right after SendMessage returns, which works because
                // SendMessage waits for VU to handle the message.
                GlobalDeleteAtom(atom);
                // The reply to message 256 is a 32-bit pattern reinterpreted as a float, not
                // converted; e.g. bits 0x3F800000 read as 1.0.
                f = *(float*)&a;                                          // valeur envoyée en bits non signés (trick to place value, no translation)
                return f;                                                        // retourne la valeur en nombre
            }
        }

        // procedure semblable à Read mais avec une valeur
        public static Primitive Write(Primitive item, Primitive value)
        {
            string str;
            short atom;
            int i;

            if (hwndvu == 0) return 0;
            str = item;
            str = str + "=";
            // The atom name has the form item=value, e.g. "fire=1", and VU answers message 512
            // with an integer that Write returns as is.
            str = str + value.ToString();  //item=value is passed as the atom name
            atom = GlobalAddAtom(str);
            if (atom == 0) return 0;
            i = (int)SendMessage(hwndvu, 0x0400,  512, (uint)atom);
            GlobalDeleteAtom(atom);
            return i;
        }

	}
}
