using System;

namespace ViatorCheckBT
{
    /// <summary>
    /// Judges HART status bytes: Status0 holds communication errors and Status1 holds field-device
    /// status.
    /// </summary>
    class HART_Status_Info
    {
        #region HartStatusValues

        //Status Byte 0 Constants
        private const byte COMMUNICATION_ERROR = 0x80;
        private const byte VERTICAL_PARITY_ERROR = 0x40;
        private const byte OVERRUN_ERROR = 0x20;
        private const byte FRAMING_ERROR = 0x10;
        private const byte LONGITUDINAL_PARITY_ERROR = 0x08;
        private const byte RESERVED_BIT3 = 0x04;
        private const byte BUFFER_OVERFLOW = 0x02;
        private const byte RESERVED_BIT0 = 0x01;
        private const byte RESPONSE_CODE_NOTIFICATION_CLASS = 0x00;

        //Status Byte 1 Constants
        private const byte DEVICE_MALFUNCTION = 0x80;
        private const byte CONFIGURATION_CHANGED = 0x40;
        private const byte COLD_START = 0x20;
        private const byte MORE_STATUS = 0x10;
        private const byte LOOP_CURRENT_FIXED = 0x08;
        private const byte LOOP_CURRENT_SATURATED = 0x04;
        private const byte NONPV_OUTOFLIMITS = 0x02;
        private const byte PV_OUTOFLIMITS = 0x01;

        #endregion

        /// <summary>
        /// Returns true only when no check reports a problem. A communication error is checked
        /// first, so the other bits of Status0 are not read as a response code when it is set.
        /// </summary>
        public bool HartStatusOk(byte Status0, byte Status1)
        {
            if (HartCommunicationsError(Status0))
            {
                return false;
            }

            if (HartResponseCodeReported(Status0))
            {
                return false;
            }

            if (HartFieldDeviceError(Status1))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// True when the response code in the low seven bits of Status0 is nonzero.
        /// </summary>
        private bool HartResponseCodeReported(byte Status0)
        {
            if (Status0 == 0)
            {
                return false;
            }
            if ((Status0 & ~COMMUNICATION_ERROR) == 0)
            {
                return false;
            }
            return true;
        }

        private bool HartCommunicationsError(byte Status0)
        {
            if ((Status0 & COMMUNICATION_ERROR) == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The order of these checks matters because a later match overrides an earlier one.
        /// Configuration-changed, cold-start and more-status clear the result, and malfunction and
        /// the loop-current and limit bits set it. For example, 0x90 (malfunction plus more status)
        /// and 0x81 (malfunction plus PV out of limits) both give true, and 0x10 gives false.
        /// </summary>
        private bool HartFieldDeviceError(byte Status1)
        {

            bool b = false;

            if (Status1 == 0)
            {
                return false;
            }

            //normal status
            if ((Status1 & CONFIGURATION_CHANGED) != 0)
            {
                b = false;
            }
            if ((Status1 & COLD_START) != 0)
            {
                b = false;
            }
            if ((Status1 & MORE_STATUS) != 0)
            {
                b = false;
            }

            //critical status
            if ((Status1 & DEVICE_MALFUNCTION) != 0)
            {
                b = true;
            }

            if ((Status1 & LOOP_CURRENT_FIXED) != 0)
            {
                b = true;
            }
            if ((Status1 & LOOP_CURRENT_SATURATED) != 0)
            {
                b = true;
            }
            if ((Status1 & NONPV_OUTOFLIMITS) != 0)
            {
                b = true;
            }
            if ((Status1 & PV_OUTOFLIMITS) != 0)
            {
                b = true;
            }
            return b;
        }
    }
}
