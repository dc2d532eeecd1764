using System;

namespace EvviRel.AppBase.IO
{
	/// <summary>
	/// Converts numbers to and from bytes in a fixed byte order, whatever the order of the host.
	/// </summary>
	public abstract class EndianBitConverter
	{
		public abstract Endianness Endianness { get; }

		public byte[] GetBytes(int value) => Order(BitConverter.GetBytes(value));

		public byte[] GetBytes(long value) => Order(BitConverter.GetBytes(value));

		public byte[] GetBytes(double value) => Order(BitConverter.GetBytes(value));

		public int ToInt32(byte[] value, int startIndex) => BitConverter.ToInt32(Ordered(value, startIndex, 4), 0);

		public long ToInt64(byte[] value, int startIndex) => BitConverter.ToInt64(Ordered(value, startIndex, 8), 0);

		public double ToDouble(byte[] value, int startIndex) => BitConverter.ToDouble(Ordered(value, startIndex, 8), 0);

		private bool Swap => BitConverter.IsLittleEndian != (Endianness == Endianness.LittleEndian);

		private byte[] Order(byte[] bytes)
		{
			if (Swap) Array.Reverse(bytes);
			return bytes;
		}

		private byte[] Ordered(byte[] value, int startIndex, int count)
		{
			var bytes = new byte[count];
			Array.Copy(value, startIndex, bytes, 0, count);
			return Order(bytes);
		}
	}

	/// <summary>
	/// Most significant byte first, the order of Java's DataOutputStream.
	/// </summary>
	public sealed class BigEndianBitConverter : EndianBitConverter
	{
		public override Endianness Endianness => Endianness.BigEndian;
	}
}
