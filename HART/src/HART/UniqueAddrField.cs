using System;

namespace HART
{
	/// <summary>
	/// The five bytes of a HART unique (long frame) address. A value type, so copying it into the
	/// burst, primary and secondary slots copies every byte.
	/// </summary>
	public struct UniqueAddrField
	{
		public byte ManufID;
		public byte DeviceType;
		public byte MSB;
		public byte SecondMSB;
		public byte LSB;

		/// <summary>
		/// The three device ID bytes, most significant first: 0x12, 0x34, 0x56 is 0x123456.
		/// </summary>
		public long UniqueDeviceIdentifier
		{
			get { return (MSB << 16) + (SecondMSB << 8) + LSB; }
			set
			{
				MSB = (byte)(value >> 16);
				SecondMSB = (byte)(value >> 8);
				LSB = (byte)value;
			}
		}

		public static bool operator ==(UniqueAddrField left, UniqueAddrField right)
		{
			return (left.ManufID == right.ManufID) && (left.DeviceType == right.DeviceType)
				&& (left.MSB == right.MSB) && (left.SecondMSB == right.SecondMSB) && (left.LSB == right.LSB);
		}

		public static bool operator !=(UniqueAddrField left, UniqueAddrField right)
		{
			return !(left == right);
		}

		public override bool Equals(object obj)
		{
			return (obj is UniqueAddrField) && (this == (UniqueAddrField)obj);
		}

		public override int GetHashCode()
		{
			return (ManufID << 24) ^ (DeviceType << 16) ^ (int)UniqueDeviceIdentifier;
		}
	}
}
