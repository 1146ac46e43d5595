/*
 * Converts fixed-size binary records, in which every integer field is stored as four big-endian
 * bytes, to and from .NET structs. Each struct has a constructor that takes a byte array of
 * exactly the record's length and reads its fields at fixed offsets, throwing an exception with a
 * message from a resource table when the length is wrong. BppStartDocumentParam3D and BppCommand
 * also have GetBytes, which writes the same layout back, so parsing and serializing round-trip.
 * BppPageParam and BppPassParam are parsed only. No state is shared between the structs.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;

namespace JobParser
{
	/// <summary>
	/// The record is 580 bytes: TimeStamp at offset 0, Name at 4, Owner at 260, then sixteen 4-byte
	/// unsigned fields in declaration order from 516 (ColorCount) to 576 (PageCount). The sum is 4
	/// + 256 + 256 + 16 × 4 = 580.
	/// </summary>
	public struct BppStartDocumentParam3D
	{
		public uint TimeStamp;
		/// <summary>
		/// The marshaling attribute fixes the array at 256 inline elements for interop. The
		/// constructor and GetBytes below do their own byte conversion and do not rely on it.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
		public char[] Name;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
		public char[] Owner;
		public uint ColorCount;
		public uint PassNumber;
		public uint BiDirection;
		public uint MotionProfileX;
		public uint MotionProfileY;
		public uint MotionProfileZ;
		public uint PhyResolutionX;
		public uint PhyResolutionY;
		public uint PhyResolutionZ;
		public uint RipResolutionX;
		public uint RipResolutionY;
		public uint RipResolutionZ;
		public uint Bpp;
		public uint Width;
		public uint Length;
		public uint PageCount;

		/// <summary>
		/// Builds a default record with zeroed 256-element Name and Owner, so GetBytes writes 512
		/// zero bytes for them. ColorCount, PassNumber and BiDirection are set to 1, and every
		/// other field is 0.
		/// </summary>
		public static BppStartDocumentParam3D CreateDocParam()
		{
			return new BppStartDocumentParam3D
			{
				TimeStamp = 0,
				Name = new char[256],
				Owner = new char[256],
				ColorCount = 1,
				PassNumber = 1,
				RipResolutionX = 0,
				RipResolutionY = 0,
				RipResolutionZ = 0,
				PhyResolutionX = 0,
				PhyResolutionY = 0,
				PhyResolutionZ = 0,
				BiDirection = 1,
				MotionProfileX = 0,
				MotionProfileY = 0,
				MotionProfileZ = 0,
				Bpp = 0,
				Width = 0,
				Length = 0,
				PageCount = 0
			};
		}

		public BppStartDocumentParam3D(byte[] buffer)
		{
			// Every field is assigned before anything else runs, as a struct constructor requires.
			// These values are placeholders that the parse below overwrites.
			this.TimeStamp = 0;
			this.Name = new char[256];
			this.Owner = new char[256];
			this.ColorCount = 0;
			this.PassNumber = 1;
			this.BiDirection = 0;
			this.MotionProfileX = 0;
			this.MotionProfileY = 0;
			this.MotionProfileZ = 0;
			this.PhyResolutionX = 0;
			this.PhyResolutionY = 0;
			this.PhyResolutionZ = 0;
			this.RipResolutionX = 0;
			this.RipResolutionY = 0;
			this.RipResolutionZ = 0;
			this.Bpp = 0;
			this.Width = 0;
			this.Length = 0;
			this.PageCount = 0;
			// Only an exact 580-byte buffer is accepted. Null or any other length throws before
			// any field is read.
			if (buffer == null || buffer.Length != 580)
			{
				throw new Exception(Resources.ResBPPArray[1080]);
			}
			// num is the running byte offset. It advances by 4 for each integer and by 256 for
			// each text field.
			int num = 0;
			byte[] array = new byte[4];
			Array.Copy(buffer, num, array, 0, array.Length);
			int value = BitConverter.ToInt32(array, 0);
			// BitConverter reads in host order, and NetworkToHostOrder then swaps, so the four
			// bytes are read big-endian. For example, 00 00 01 2C gives 300. Casting to uint keeps
			// the bits, so FF FF FF FF becomes 4294967295.
			this.TimeStamp = (uint)IPAddress.NetworkToHostOrder(value);
			num += 4;
			// Array.Copy widens each of the 256 bytes into one char element, with no text
			// decoding. Bytes 4–259 become Name and bytes 260–515 become Owner.
			Array.Copy(buffer, num, this.Name, 0, this.Name.Length);
			num += 256;
			Array.Copy(buffer, num, this.Owner, 0, this.Owner.Length);
			num += 256;
			byte[] array2 = new byte[4];
			Array.Copy(buffer, num, array2, 0, array2.Length);
			value = BitConverter.ToInt32(array2, 0);
			this.ColorCount = (uint)IPAddress.NetworkToHostOrder(value);
			num += 4;
			byte[] array3 = new byte[4];
			Array.Copy(buffer, num, array3, 0, array3.Length);
			value = BitConverter.ToInt32(array3, 0);
			this.PassNumber = (uint)IPAddress.NetworkToHostOrder(value);
			num += 4;
			byte[] array4 = new byte[4];
			Array.Copy(buffer, num, array4, 0, array4.Length);
			value = BitConverter.ToInt32(array4, 0);
			this.BiDirection = (uint)IPAddress.NetworkToHostOrder(value);
			num += 4;
			byte[] array5 = new byte[4];
			Array.Copy(buffer, num, array5, 0, array5.Length);
			value = BitConverter.ToInt32(array5, 0);
			this.MotionProfileX = (uint)IPAddress.NetworkToHostOrder(value);
			num += 4;
			byte[] array6 = new byte[4];
			Array.Copy(buffer, num, array6, 0, array6.Length);
			value = BitConverter.ToInt32(array6, 0);
			this.MotionProfileY = (uint)IPAddress.NetworkToHostOrder(value);
			num += 4;
			byte[] array7 = new byte[4];
			Array.Copy(buffer, num, array7, 0, array7.Length);
			value = BitConverter.ToInt32(array7, 0);
			this.MotionProfileZ = (uint)IPAddress.NetworkToHostOrder(value);
			num += 4;
			byte[] array8 = new byte[4];
			Array.Copy(buffer, num, array8, 0, array8.Length);
			value = BitConverter.ToInt32(array8, 0);
			this.PhyResolutionX = (uint)IPAddress.NetworkToHostOrder(value);
			num += 4;
			byte[] array9 = new byte[4];
			Array.Copy(buffer, num, array9, 0, array9.Length);
			value = BitConverter.ToInt32(array9, 0);
			this.PhyResolutionY = (uint)IPAddress.NetworkToHostOrder(value);
			num += 4;
			byte[] array10 = new byte[4];
			Array.Copy(buffer, num, array10, 0, array10.Length);
			value = BitConverter.ToInt32(array10, 0);
			this.PhyResolutionZ = (uint)IPAddress.NetworkToHostOrder(value);
			num += 4;
			byte[] array11 = new byte[4];
			Array.Copy(buffer, num, array11, 0, array11.Length);
			value = BitConverter.ToInt32(array11, 0);
			this.RipResolutionX = (uint)IPAddress.NetworkToHostOrder(value);
			num += 4;
			byte[] array12 = new byte[4];
			Array.Copy(buffer, num, array12, 0, array12.Length);
			value = BitConverter.ToInt32(array12, 0);
			this.RipResolutionY = (uint)IPAddress.NetworkToHostOrder(value);
			num += 4;
			byte[] array13 = new byte[4];
			Array.Copy(buffer, num, array13, 0, array13.Length);
			value = BitConverter.ToInt32(array13, 0);
			this.RipResolutionZ = (uint)IPAddress.NetworkToHostOrder(value);
			num += 4;
			byte[] array14 = new byte[4];
			Array.Copy(buffer, num, array14, 0, array14.Length);
			value = BitConverter.ToInt32(array14, 0);
			this.Bpp = (uint)IPAddress.NetworkToHostOrder(value);
			num += 4;
			byte[] array15 = new byte[4];
			Array.Copy(buffer, num, array15, 0, array15.Length);
			value = BitConverter.ToInt32(array15, 0);
			this.Width = (uint)IPAddress.NetworkToHostOrder(value);
			num += 4;
			byte[] array16 = new byte[4];
			Array.Copy(buffer, num, array16, 0, array16.Length);
			value = BitConverter.ToInt32(array16, 0);
			this.Length = (uint)IPAddress.NetworkToHostOrder(value);
			num += 4;
			byte[] array17 = new byte[4];
			Array.Copy(buffer, num, array17, 0, array17.Length);
			value = BitConverter.ToInt32(array17, 0);
			// PageCount occupies the last four bytes (576–579), so num is not advanced again.
			this.PageCount = (uint)IPAddress.NetworkToHostOrder(value);
		}

		/// <summary>
		/// The fixed length matches the check in the byte-array constructor and the buffer that
		/// GetBytes allocates.
		/// </summary>
		public int Size
		{
			get
			{
				return 580;
			}
		}

		public byte[] GetBytes()
		{
			// The new array starts zero-filled, so any bytes that are not written stay 0.
			byte[] array = new byte[this.Size];
			// Each value goes through an int cast for HostToNetworkOrder. A uint above
			// int.MaxValue keeps its bit pattern through both casts.
			int value = IPAddress.HostToNetworkOrder((int)this.TimeStamp);
			uint value2 = (uint)IPAddress.HostToNetworkOrder((int)this.ColorCount);
			uint value3 = (uint)IPAddress.HostToNetworkOrder((int)this.PassNumber);
			uint value4 = (uint)IPAddress.HostToNetworkOrder((int)this.BiDirection);
			uint value5 = (uint)IPAddress.HostToNetworkOrder((int)this.MotionProfileX);
			uint value6 = (uint)IPAddress.HostToNetworkOrder((int)this.MotionProfileY);
			uint value7 = (uint)IPAddress.HostToNetworkOrder((int)this.MotionProfileZ);
			uint value8 = (uint)IPAddress.HostToNetworkOrder((int)this.PhyResolutionX);
			uint value9 = (uint)IPAddress.HostToNetworkOrder((int)this.PhyResolutionY);
			uint value10 = (uint)IPAddress.HostToNetworkOrder((int)this.PhyResolutionZ);
			uint value11 = (uint)IPAddress.HostToNetworkOrder((int)this.RipResolutionX);
			uint value12 = (uint)IPAddress.HostToNetworkOrder((int)this.RipResolutionY);
			uint value13 = (uint)IPAddress.HostToNetworkOrder((int)this.RipResolutionZ);
			uint value14 = (uint)IPAddress.HostToNetworkOrder((int)this.Bpp);
			uint value15 = (uint)IPAddress.HostToNetworkOrder((int)this.Width);
			uint value16 = (uint)IPAddress.HostToNetworkOrder((int)this.Length);
			uint value17 = (uint)IPAddress.HostToNetworkOrder((int)this.PageCount);
			int num = 0;
			// GetBytes writes in host order after the swap, so every integer lands big-endian. For
			// example, ColorCount = 1 is written as 00 00 00 01 at offset 516.
			Array.Copy(BitConverter.GetBytes((uint)value), 0, array, num, 4);
			num += 4;
			byte[] array2 = new byte[256];
			for (int i = 0; i < this.Name.Length; i++)
			{
				array2[i] = (byte)this.Name[i];
			}
			Array.Copy(array2, 0, array, num, this.Name.Length);
			num += 256;
			array2 = new byte[256];
			for (int j = 0; j < this.Owner.Length; j++)
			{
				array2[j] = (byte)this.Owner[j];
			}
			Array.Copy(array2, 0, array, num, this.Owner.Length);
			num += 256;
			Array.Copy(BitConverter.GetBytes(value2), 0, array, num, 4);
			num += 4;
			Array.Copy(BitConverter.GetBytes(value3), 0, array, num, 4);
			num += 4;
			Array.Copy(BitConverter.GetBytes(value4), 0, array, num, 4);
			num += 4;
			Array.Copy(BitConverter.GetBytes(value5), 0, array, num, 4);
			num += 4;
			Array.Copy(BitConverter.GetBytes(value6), 0, array, num, 4);
			num += 4;
			Array.Copy(BitConverter.GetBytes(value7), 0, array, num, 4);
			num += 4;
			Array.Copy(BitConverter.GetBytes(value8), 0, array, num, 4);
			num += 4;
			Array.Copy(BitConverter.GetBytes(value9), 0, array, num, 4);
			num += 4;
			Array.Copy(BitConverter.GetBytes(value10), 0, array, num, 4);
			num += 4;
			Array.Copy(BitConverter.GetBytes(value11), 0, array, num, 4);
			num += 4;
			Array.Copy(BitConverter.GetBytes(value12), 0, array, num, 4);
			num += 4;
			Array.Copy(BitConverter.GetBytes(value13), 0, array, num, 4);
			num += 4;
			Array.Copy(BitConverter.GetBytes(value14), 0, array, num, 4);
			num += 4;
			Array.Copy(BitConverter.GetBytes(value15), 0, array, num, 4);
			num += 4;
			Array.Copy(BitConverter.GetBytes(value16), 0, array, num, 4);
			num += 4;
			Array.Copy(BitConverter.GetBytes(value17), 0, array, num, 4);
			return array;
		}
	}
	/// <summary>
	/// A 12-byte record of three big-endian unsigned integers: Magic at offset 0, Command at 4 and
	/// ParamSize at 8.
	/// </summary>
	public struct BppCommand
	{
		public uint Magic;
		public uint Command;
		public uint ParamSize;

		public BppCommand(byte[] buffer)
		{
			this.Magic = 0;
			this.Command = 0;
			this.ParamSize = 0;
			// The fields are zeroed first, so the instance property Size can be read here. Null or
			// any length other than 12 throws.
			if (buffer == null || buffer.Length != this.Size)
			{
				throw new Exception(Resources.ResBPPArray[1212]);
			}
			byte[] array = new byte[4];
			Array.Copy(buffer, 0, array, 0, array.Length);
			int value = BitConverter.ToInt32(array, 0);
			this.Magic = (uint)IPAddress.NetworkToHostOrder(value);
			byte[] array2 = new byte[4];
			Array.Copy(buffer, 4, array2, 0, array2.Length);
			value = BitConverter.ToInt32(array2, 0);
			this.Command = (uint)IPAddress.NetworkToHostOrder(value);
			byte[] array3 = new byte[4];
			Array.Copy(buffer, 8, array3, 0, array3.Length);
			value = BitConverter.ToInt32(array3, 0);
			this.ParamSize = (uint)IPAddress.NetworkToHostOrder(value);
		}

		public int Size
		{
			get
			{
				return 12;
			}
		}

		/// <summary>
		/// Writes the three fields back big-endian at the same offsets the constructor reads, so
		/// new BppCommand(x.GetBytes()) reproduces x.
		/// </summary>
		public byte[] GetBytes()
		{
			byte[] array = new byte[this.Size];
			int value = IPAddress.HostToNetworkOrder((int)this.Magic);
			uint value2 = (uint)IPAddress.HostToNetworkOrder((int)this.Command);
			uint value3 = (uint)IPAddress.HostToNetworkOrder((int)this.ParamSize);
			Array.Copy(BitConverter.GetBytes((uint)value), 0, array, 0, 4);
			Array.Copy(BitConverter.GetBytes(value2), 0, array, 4, 4);
			Array.Copy(BitConverter.GetBytes(value3), 0, array, 8, 4);
			return array;
		}
	}
	/// <summary>
	/// A 16-byte record: an unsigned LayerID, then signed X, Y and Z, each stored as four
	/// big-endian bytes.
	/// </summary>
	public struct BppPageParam
	{
		private uint layerId;
		private int x;
		private int y;
		private int z;

		public uint LayerID
		{
			get
			{
				return this.layerId;
			}
			set
			{
				this.layerId = value;
			}
		}

		public int X
		{
			get
			{
				return this.x;
			}
			set
			{
				this.x = value;
			}
		}

		public int Y
		{
			get
			{
				return this.y;
			}
			set
			{
				this.y = value;
			}
		}

		public int Z
		{
			get
			{
				return this.z;
			}
			set
			{
				this.z = value;
			}
		}

		public BppPageParam(byte[] buffer)
		{
			// The buffer must be non-null, because Length is read without a null check. Only
			// exactly 16 bytes are accepted.
			if (buffer.Length != 16)
			{
				throw new Exception(Resources.ResBPPArray[1322]);
			}
			// One 4-byte scratch array is reused for all four fields. This works because each
			// ToInt32 finishes reading it before the next copy overwrites it.
			byte[] array = new byte[4];
			int num = 0;
			Array.Copy(buffer, num, array, 0, array.Length);
			int value = BitConverter.ToInt32(array, 0);
			this.layerId = (uint)IPAddress.NetworkToHostOrder(value);
			num += 4;
			Array.Copy(buffer, num, array, 0, array.Length);
			int value2 = BitConverter.ToInt32(array, 0);
			// X, Y and Z are kept signed, so the bytes FF FF FF FE parse to -2 rather than a large
			// unsigned value.
			this.x = IPAddress.NetworkToHostOrder(value2);
			num += 4;
			Array.Copy(buffer, num, array, 0, array.Length);
			value2 = BitConverter.ToInt32(array, 0);
			this.y = IPAddress.NetworkToHostOrder(value2);
			num += 4;
			Array.Copy(buffer, num, array, 0, array.Length);
			value2 = BitConverter.ToInt32(array, 0);
			this.z = IPAddress.NetworkToHostOrder(value2);
		}
	}
	/// <summary>
	/// A 16-byte record of three big-endian unsigned fields (PassID, PageWidth, PageLength)
	/// followed by the signed YSteps. A wrong length throws with the same resource message as
	/// BppPageParam.
	/// </summary>
	public struct BppPassParam
	{
		private uint passId;
		private uint pageWidth;
		private uint pageLength;
		private int ySteps;

		public uint PassID
		{
			get
			{
				return this.passId;
			}
			set
			{
				this.passId = value;
			}
		}

		public int YSteps
		{
			get
			{
				return this.ySteps;
			}
			set
			{
				this.ySteps = value;
			}
		}

		/// <summary>
		/// PageWidth and PageLength have no setters, so only the byte-array constructor can set
		/// them. PassID and YSteps can be changed afterwards.
		/// </summary>
		public uint PageWidth
		{
			get
			{
				return this.pageWidth;
			}
		}

		public uint PageLength
		{
			get
			{
				return this.pageLength;
			}
		}

		public BppPassParam(byte[] buffer)
		{
			if (buffer.Length != 16)
			{
				throw new Exception(Resources.ResBPPArray[1322]);
			}
			byte[] array = new byte[4];
			int num = 0;
			Array.Copy(buffer, num, array, 0, array.Length);
			int value = BitConverter.ToInt32(array, 0);
			this.passId = (uint)IPAddress.NetworkToHostOrder(value);
			num += 4;
			Array.Copy(buffer, num, array, 0, array.Length);
			int value2 = BitConverter.ToInt32(array, 0);
			this.pageWidth = (uint)IPAddress.NetworkToHostOrder(value2);
			num += 4;
			Array.Copy(buffer, num, array, 0, array.Length);
			value2 = BitConverter.ToInt32(array, 0);
			this.pageLength = (uint)IPAddress.NetworkToHostOrder(value2);
			num += 4;
			Array.Copy(buffer, num, array, 0, array.Length);
			value2 = BitConverter.ToInt32(array, 0);
			// YSteps is the last four bytes (12–15) and stays signed, so a negative step count
			// survives the parse.
			this.ySteps = IPAddress.NetworkToHostOrder(value2);
		}
	}
}
