/*
 * Turns configuration text into numbers, booleans, characters and dates. Every numeric parser goes
 * through Parse, which trims the text and reads it with NumberStyles.Any under the invariant
 * culture. So " 12 " and "1,000" both parse, and '.' is the decimal separator on any machine. The
 * nullable results come back boxed, so a caller tests for null before unboxing to the exact type.
 */
using System;
using System.Globalization;

namespace RTedge
{
	/// <summary>
	/// Parses configuration text. fStringToUshort, fStringToUint and fStringToInt give 0 for
	/// text that is no number; the others give null.
	/// </summary>
	public static class CUtility
	{
		/// <summary>
		/// Matches the TryParse overloads that take styles and a provider, so one generic helper
		/// serves every numeric type.
		/// </summary>
		private delegate bool TryParser<T>(string text, NumberStyles styles, IFormatProvider provider, out T value);

		/// <summary>
		/// Null text gives null, and so does text the parser rejects, including a value out of
		/// range such as "300" for byte; a parsed value comes back boxed as T.
		/// </summary>
		private static object Parse<T>(string text, TryParser<T> parser)
		{
			T value;
			return text != null && parser(text.Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out value) ? (object)value : null;
		}

		/// <summary>
		/// Unboxing needs an object that is exactly a ushort, so the fallback is (ushort)0; "-1" or
		/// "70000" also gives 0.
		/// </summary>
		public static ushort fStringToUshort(string text) { return (ushort)(Parse<ushort>(text, ushort.TryParse) ?? (ushort)0); }
		public static uint fStringToUint(string text) { return (uint)(Parse<uint>(text, uint.TryParse) ?? 0u); }
		public static int fStringToInt(string text) { return (int)(Parse<int>(text, int.TryParse) ?? 0); }
		public static object fStringToSbyte(string text) { return Parse<sbyte>(text, sbyte.TryParse); }
		public static object fStringToByte(string text) { return Parse<byte>(text, byte.TryParse); }
		public static object fStringToShort(string text) { return Parse<short>(text, short.TryParse); }
		public static object fStringToLong(string text) { return Parse<long>(text, long.TryParse); }
		public static object fStringToUlong(string text) { return Parse<ulong>(text, ulong.TryParse); }
		public static object fStringToFloat(string text) { return Parse<float>(text, float.TryParse); }
		public static object fStringToDouble(string text) { return Parse<double>(text, double.TryParse); }

		/// <summary>"1", "0", "True" or "False".</summary>
		public static object fStringToBool(string text)
		{
			bool value;
			if (text == null) return null;
			text = text.Trim();
			// Tested first because bool.TryParse accepts only "True" or "False" (in any case).
			if (text == "0" || text == "1") return text == "1";
			return bool.TryParse(text, out value) ? (object)value : null;
		}

		public static object fStringToChar(string text)
		{
			char value;
			// Not trimmed: only text of exactly one character parses, so " a" gives null.
			return char.TryParse(text, out value) ? (object)value : null;
		}

		public static object fStringToDateTime(string text)
		{
			DateTime value;
			return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out value) ? (object)value : null;
		}
	}
}
