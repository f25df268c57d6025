using System;

namespace HART
{
	/// <summary>
	/// HART packed ASCII: every 3 bytes hold 4 six-bit characters.
	/// </summary>
	public class HART_Util
	{
		/// <summary>
		/// 2C 32 1F DF 0E 65 gives "KCH_709%". A six-bit value below 0x20 gets 0x40 added.
		/// </summary>
		public static void UnpackAscii(int packedBytes, byte[] packed, out char[] chars)
		{
			chars = new char[(packedBytes / 3) * 4];
			for (int i = 0; i < packedBytes / 3; i++)
			{
				int group = (packed[i * 3] << 16) + (packed[i * 3 + 1] << 8) + packed[i * 3 + 2];
				for (int j = 0; j < 4; j++)
				{
					int c = (group >> (18 - 6 * j)) & 0x3F;
					chars[i * 4 + j] = (char)((c < 0x20) ? c + 0x40 : c);
				}
			}
		}

		/// <summary>
		/// The inverse of UnpackAscii. A text shorter than chars is padded with spaces.
		/// </summary>
		public static void PackAscii(int chars, string text, out byte[] packed)
		{
			packed = new byte[((chars + 3) / 4) * 3];
			for (int i = 0; i < packed.Length / 3; i++)
			{
				int group = 0;
				for (int j = 0; j < 4; j++)
				{
					int k = i * 4 + j;
					char c = (k < chars && k < text.Length) ? text[k] : ' ';
					group = (group << 6) + (c & 0x3F);
				}
				packed[i * 3] = (byte)(group >> 16);
				packed[i * 3 + 1] = (byte)(group >> 8);
				packed[i * 3 + 2] = (byte)group;
			}
		}

		public static bool byteArrayCompare(byte[] a, byte[] b)
		{
			if (a.Length != b.Length)
				return false;
			for (int i = 0; i < a.Length; i++)
			{
				if (a[i] != b[i])
					return false;
			}
			return true;
		}
	}

	/// <summary>
	/// A HART date: day, month and the year counted from 1900.
	/// </summary>
	public class HARTDate
	{
		private byte day;
		private byte month;
		private byte year;

		public HARTDate(int day, int month, int year)
		{
			this.day = (byte)day;
			this.month = (byte)month;
			this.year = (byte)(year - 1900);
		}

		/// <summary>
		/// Returns "MM/DD/YYYY".
		/// </summary>
		public string HARTBreakoutDate4Y(out byte day, out byte month, out int year)
		{
			day = this.day;
			month = this.month;
			year = this.year + 1900;
			return month.ToString("00") + "/" + day.ToString("00") + "/" + year.ToString("0000");
		}
	}

	/// <summary>
	/// A HART time of day: hours, minutes, seconds and milliseconds, with the part of a second
	/// also held as a fraction in 1/256 s.
	/// </summary>
	public class HARTTime
	{
		private byte hour;
		private byte minute;
		private byte second;
		private ushort ms;
		private byte fraction;

		public HARTTime(byte h, byte m, byte s)
		{
			Set(h, m, s, 0);
		}

		public HARTTime(byte h, byte m, byte s, uint ms)
		{
			Set(h, m, s, ms * 32);
		}

		public HARTTime(byte h, byte m, byte s, byte fraction)
		{
			Set(h, m, s, (uint)(fraction * 1000 / 256) * 32);
			this.fraction = fraction;
		}

		/// <summary>
		/// ticks are in 1/32 ms, so 160 gives 5 ms.
		/// </summary>
		public void Set(byte h, byte m, byte s, uint ticks)
		{
			hour = h;
			minute = m;
			second = s;
			ms = (ushort)(ticks / 32);
			fraction = (byte)(ms * 256 / 1000);
		}

		/// <summary>
		/// Returns "hh:mm:ss".
		/// </summary>
		public string HARTBreakoutTime(out byte h, out byte m, out byte s)
		{
			h = hour;
			m = minute;
			s = second;
			return h.ToString("00") + ":" + m.ToString("00") + ":" + s.ToString("00");
		}

		public string HARTBreakoutTime(out byte h, out byte m, out byte s, out ushort ms)
		{
			ms = this.ms;
			return HARTBreakoutTime(out h, out m, out s);
		}

		/// <summary>
		/// [hour, minute, second, fraction].
		/// </summary>
		public byte[] Serialize()
		{
			return new byte[] { hour, minute, second, fraction };
		}

		/// <summary>
		/// Serialize() in reverse order.
		/// </summary>
		public byte[] FlipBytes
		{
			get
			{
				byte[] b = Serialize();
				Array.Reverse(b);
				return b;
			}
		}
	}
}
