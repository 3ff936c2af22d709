using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;

namespace RTedge
{
	/// <summary>
	/// Conversions between tag values, their bytes and their configuration text, and between
	/// marshalled structures and bytes.
	/// </summary>
	public static class egCommonFunc
	{
		/// <summary>The CLR type of each stored tag type code 1..14.</summary>
		private static readonly Type[] clrTypes = {
			typeof(byte[]), typeof(bool), typeof(sbyte), typeof(byte), typeof(short), typeof(ushort), typeof(int),
			typeof(uint), typeof(long), typeof(ulong), typeof(float), typeof(double), typeof(string), typeof(byte[]),
			typeof(byte[]) };

		private static Type ClrType(EGDEFINE.egTagDataType type)
		{
			if (type == EGDEFINE.egTagDataType.eg_TYPE_STRING || type == EGDEFINE.egTagDataType.eg_TYPE_WSTRING) return typeof(string);
			return (int)type < clrTypes.Length ? clrTypes[(int)type] : typeof(byte[]);
		}

		/// <summary>Text as the Shift-JIS log keeps it: characters it cannot hold become '?'.</summary>
		public static string ToShiftJis(string text)
		{
			try
			{
				Encoding sjis = Encoding.GetEncoding("shift_jis");
				return sjis.GetString(sjis.GetBytes(text));
			}
			catch (Exception)
			{
				return text;
			}
		}

		/// <summary>A value of the type from its raw bytes (a string ends at its first NUL).</summary>
		public static object GetTagAnyData(byte[] raw, EGDEFINE.egTagDataType type)
		{
			switch (Type.GetTypeCode(ClrType(type)))
			{
				case TypeCode.Boolean: return raw[0] != 0;
				case TypeCode.SByte: return (sbyte)raw[0];
				case TypeCode.Byte: return raw[0];
				case TypeCode.Int16: return BitConverter.ToInt16(raw, 0);
				case TypeCode.UInt16: return BitConverter.ToUInt16(raw, 0);
				case TypeCode.Int32: return BitConverter.ToInt32(raw, 0);
				case TypeCode.UInt32: return BitConverter.ToUInt32(raw, 0);
				case TypeCode.Int64: return BitConverter.ToInt64(raw, 0);
				case TypeCode.UInt64: return BitConverter.ToUInt64(raw, 0);
				case TypeCode.Single: return BitConverter.ToSingle(raw, 0);
				case TypeCode.Double: return BitConverter.ToDouble(raw, 0);
				case TypeCode.String:
					int end = Array.IndexOf(raw, (byte)0);
					return Encoding.Default.GetString(raw, 0, end < 0 ? raw.Length : end);
				default: return (byte[])raw.Clone();
			}
		}

		/// <summary>The bytes of value converted to the type; throws when it does not convert or is null.</summary>
		internal static byte[] ToBytes(object value, EGDEFINE.egTagDataType type)
		{
			if (value == null) throw new ArgumentNullException("value");
			Type clr = ClrType(type);
			if (clr == typeof(byte[]))
			{
				return value as byte[] ?? Encoding.Default.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
			}
			object v = Convert.ChangeType(value, clr, CultureInfo.InvariantCulture);
			switch (Type.GetTypeCode(clr))
			{
				case TypeCode.Boolean: return new byte[] { (byte)((bool)v ? 1 : 0) };
				case TypeCode.SByte: return new byte[] { (byte)(sbyte)v };
				case TypeCode.Byte: return new byte[] { (byte)v };
				case TypeCode.Int16: return BitConverter.GetBytes((short)v);
				case TypeCode.UInt16: return BitConverter.GetBytes((ushort)v);
				case TypeCode.Int32: return BitConverter.GetBytes((int)v);
				case TypeCode.UInt32: return BitConverter.GetBytes((uint)v);
				case TypeCode.Int64: return BitConverter.GetBytes((long)v);
				case TypeCode.UInt64: return BitConverter.GetBytes((ulong)v);
				case TypeCode.Single: return BitConverter.GetBytes((float)v);
				case TypeCode.Double: return BitConverter.GetBytes((double)v);
				default: return Encoding.Default.GetBytes((string)v);
			}
		}

		/// <summary>A type from its code ("6") or its name ("eg_TYPE_STRING"); eg_TYPE_ANY when neither.</summary>
		public static EGDEFINE.egTagDataType SetString2TagType(string typeText)
		{
			EGDEFINE.egTagDataType type;
			if (typeText != null && Enum.TryParse(typeText.Trim(), out type)) return type;
			return EGDEFINE.egTagDataType.eg_TYPE_ANY;
		}

		/// <summary>A value of the type from its text ("0" and "1" are booleans too); null when invalid.</summary>
		public static object GetTagAnyDataFromString(string value, EGDEFINE.egTagDataType type)
		{
			try
			{
				Type clr = ClrType(type);
				if (clr == typeof(byte[])) return Encoding.Default.GetBytes(value);
				string text = value.Trim();
				if (clr == typeof(bool) && (text == "0" || text == "1")) return text == "1";
				return Convert.ChangeType(clr == typeof(string) ? value : text, clr, CultureInfo.InvariantCulture);
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>The bytes of a message argument given as text; empty when it does not convert.</summary>
		public static byte[] ConvertToByteArray(string args, EGDEFINE.egTagDataType type)
		{
			object value = GetTagAnyDataFromString(args ?? "", type);
			return value == null ? new byte[0] : ToBytes(value, type);
		}

		/// <summary>Marshals a boxed structure into bytes; 0 when done.</summary>
		public static int fnObjToBy(object structValue, ref byte[] bytes)
		{
			IntPtr ptr = IntPtr.Zero;
			try
			{
				int size = Marshal.SizeOf(structValue);
				if (bytes == null || bytes.Length < size) return -1;
				ptr = Marshal.AllocHGlobal(size);
				Marshal.StructureToPtr(structValue, ptr, false);
				Marshal.Copy(ptr, bytes, 0, size);
				return 0;
			}
			catch (Exception)
			{
				return -1;
			}
			finally
			{
				if (ptr != IntPtr.Zero) Marshal.FreeHGlobal(ptr);
			}
		}

		/// <summary>Unmarshals bytes into a structure of obj's type; 0 when done.</summary>
		public static int fnByToObj(byte[] bytes, ref object obj)
		{
			IntPtr ptr = IntPtr.Zero;
			try
			{
				int size = Marshal.SizeOf(obj.GetType());
				if (bytes == null || bytes.Length < size) return -1;
				ptr = Marshal.AllocHGlobal(size);
				Marshal.Copy(bytes, 0, ptr, size);
				obj = Marshal.PtrToStructure(ptr, obj.GetType());
				return 0;
			}
			catch (Exception)
			{
				return -1;
			}
			finally
			{
				if (ptr != IntPtr.Zero) Marshal.FreeHGlobal(ptr);
			}
		}

		public static int fngetSizeOf(object structValue)
		{
			return Marshal.SizeOf(structValue);
		}
	}
}
