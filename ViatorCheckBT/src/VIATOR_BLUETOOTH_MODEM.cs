/*
 * Extends the base modem with firmware and timing values held as strings. The two hex timing
 * strings T1 and T2 are converted into a battery voltage each time BatteryVolts is read.
 */
using System;

namespace ViatorCheckBT
{
    class VIATOR_BLUETOOTH_MODEM : VIATOR_MODEM
    {
        private string fwVersion;
        private string fwDate;
        private string inactivePowerDown;
        private string inactiveStandby;
        private string t1;
        private string t2;

        public string FWVersion
        {
            get { return fwVersion; }
            set { fwVersion = value; }
        }
        public string FWDate
        {
            get { return fwDate; }
            set { fwDate = value; }
        }

        public string InactivePowerDown
        {
            get { return inactivePowerDown; }
            set { inactivePowerDown = value; }
        }

        public string InactiveStandby
        {
            get { return inactiveStandby; }
            set { inactiveStandby = value; }
        }

        public string T1
        {
            get { return t1; }
            set { t1 = value; }
        }

        public string T2
        {
            get { return t2; }
            set { t2 = value; }
        }


        /// <summary>
        /// Parsed as hex on every read, without a 0x prefix. For example, "1F4" gives 500, while a
        /// null or non-hex T1 throws, and so does BatteryVolts.
        /// </summary>
        public int T1_val
        {
            get { return int.Parse(T1, System.Globalization.NumberStyles.HexNumber); }
        }

        public int T2_val
        {
            get { return int.Parse(T2, System.Globalization.NumberStyles.HexNumber); }
        }

        public double BatteryVolts
        {
            get { return calcBatteryVoltage(T1_val, T2_val); }
        }

        /// <summary>
        /// Scales the ratio of two charging curves by 2.5. Equal inputs give exactly 2.5. A TVBatt
        /// of zero gives infinity, and zero for both gives NaN.
        /// </summary>
        private double calcBatteryVoltage(int TV2_5_Ref, int TVBatt)
        {
            double Vin_ref;
            double Vin_batt;

            //convert from pico Coul/pulse to Couls/pulse
            Vin_ref = TV2_5_Ref / 1600000.0;
            Vin_batt = TVBatt / 1600000.0;

            //calculate voltage
            return 2.5 * (1 - Math.Exp(- (Vin_ref / 0.0022))) / (1 - Math.Exp(- (Vin_batt / 0.0022)));
        }
    }
}
