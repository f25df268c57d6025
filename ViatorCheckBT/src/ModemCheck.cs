using System;
using System.Threading;
using System.Windows.Forms;
using HART;

namespace ViatorCheckBT
{
	public partial class frmViatorCheckBT : System.Windows.Forms.Form
	{

		private static int waitTime = 5000;		// 5 seconds
	}

	/// <summary>
	/// Results are reported through the public fields, so set comPort before calling either check
	/// and read active or cmd_mode afterwards.
	/// </summary>
	public class ModemCheck
	{
		public string comPort;
		public bool active;
		public bool cmd_mode;
		public int codeState;		//Indicates last procedure/failure executed.  Intended for debug purposes only
		public HART_Protocol HARTModemSP = new HART_Protocol();
		const int ModemRetryCommandDelay = 1500;	//Delay before retrying a command

		public string[] retBuff;

		public void BT_ModemCheckDevice()
		{
			HART_Protocol HART = new HART_Protocol();

			codeState = 1;	//Debug code

			if (HART.HART_Open(comPort, false, false))
			{
				codeState = 2;	//Debug code

				retBuff = HART.HART_Modem_Send("\rdv");
				if(retBuff == null)		//Device Timed out.  Possibly delayed b/c awaking from sleep.  We should definitely retry after a short delay
				{
					Thread.Sleep(ModemRetryCommandDelay);	//Delay
					retBuff = HART.HART_Modem_Send("\rdv");
				}

				codeState = 3;	//Debug code

				// The port is closed before the reply is parsed, so it is released whether or not
				// the identifier matches.
				HART.HART_Close();

				codeState = 0;	//Debug code

				if(retBuff != null)
				{
					for(int i = 0; i < retBuff.Length; i++)
					{
						// Any reply line starting with this identifier marks the modem active.
						if(retBuff[i].StartsWith("GaltaLor BT"))
						{
							active = true;
							return;
						}
					}
				}
			}

			HART.HART_Close();
			active = false;
		}

		public void BT_ModemCheckSpecialMode()
		{
			// On success the port stays open on this shared instance so later commands can run in
			// command mode; it is closed only when command mode was not detected.
			HARTModemSP.HART_Open(comPort, false, false);
			if(HARTModemSP.HART_IsOpen)
			{
				retBuff = HARTModemSP.HART_Modem_Send("$$$");		//Enter CMD Mode
				if(retBuff != null)
				{
					// Accept "CMD" in either of the first two reply lines; the length checks keep
					// a short or empty reply from indexing past the array.
					if((retBuff.Length > 0 && retBuff[0].StartsWith("CMD")) || (retBuff.Length > 1 && retBuff[1].StartsWith("CMD")))
					{
						cmd_mode = true;
						return;
					}
				}
			}

			cmd_mode = false;		//Did not match/detect CMD mode reporting
			HARTModemSP.HART_Close();
		}	//End: BT_ModemCheckSpecialMode
	}	//End: ModemCheck

	#region Delegates

	internal delegate void update_lblBatteryVoltageCallback(string Buf);
	internal delegate void update_lblDescriptorTextCallback(string Buf);
	internal delegate void update_lblFWDateCallback(string Buf);
	internal delegate void update_lblFWVersionCallback(string Buf);
	internal delegate void update_lblHartPVLimitUnitsCallback(string Buf);
	internal delegate void update_lblHartPVLowerLimitCallback(string Buf);
	internal delegate void update_lblHartPVMinSpanCallback(string Buf);
	internal delegate void update_lblHartPVUpperLimitCallback(string Buf);
	internal delegate void update_lblTagNameTextCallback(string Buf);
	internal delegate void update_msktxtboxOffTimeCallback(string Buf);
	internal delegate void update_msktxtboxStandbyTimeCallback(string Buf);

	#endregion
}
