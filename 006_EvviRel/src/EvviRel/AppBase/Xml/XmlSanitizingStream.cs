/*
 * A StreamReader whose overridden read methods drop characters outside the XML 1.1 legal set, so
 * an XML parser can consume text that holds stray control characters. Passing true to the base
 * constructor lets it detect the encoding from a byte order mark. Read() is the only place that
 * filters; the buffer, block, line and whole-text reads are built on it.
 */
namespace EvviRel.AppBase.Xml;
using System;
using System.IO;
using System.Linq;
/// <summary>
/// Just strip illegal characters
/// </summary>
public class XmlSanitizingStream : StreamReader
{

	public XmlSanitizingStream(Stream streamToSanitize) : base(streamToSanitize, true)
	{
	}

	public static bool IsLegalXmlChar(string xmlVersion, int character)
	{
		// For example, tab (9) passes under both versions and 1 fails under both, while 127 fails
		// only under "1.0". Any other version string throws.
		if (xmlVersion == "1.0")
			return !(character <= 8 || character == 11 || character == 12 || character >= 14 && character <= 31 ||
			         character >= 127 && character <= 132 || character >= 134 && character <= 159 || character > 1114111);
		if (xmlVersion == "1.1")
			return character == 9 || character == 10 || character == 13 || character >= 32 && character <= 55295 ||
			       character >= 55296 && character <= 65533 || character >= 65536 && character <= 1114111;
		throw new ArgumentOutOfRangeException(string.Format("Unknown XML Version: {0}", xmlVersion));
	}

	public static bool IsLegalXmlChar(int character)
	{
		return XmlSanitizingStream.IsLegalXmlChar("1.1", character);
	}

	public override int Read()
	{
		int current;
		do
		{
			current = base.Read();
			// End of input (-1) is returned as it is, without being tested as a character.
			if (current == -1) break;
		} while (!XmlSanitizingStream.IsLegalXmlChar(current));

		return current;
	}

	public override int Peek()
	{
		int current;

		do
		{
			current = base.Peek();
			// An illegal next character is consumed, so the peeked value is always what Read
			// returns next. At end of input, -1 fails the test, the read yields -1 and the loop
			// stops.
			if (XmlSanitizingStream.IsLegalXmlChar(current)) break;
			current = base.Read();
		} while (current != -1);

		return current;
	}

	public override int Read(char[] buffer, int index, int count)
	{
		if (buffer == null) throw new ArgumentNullException(nameof(buffer));
		if (index < 0) throw new ArgumentOutOfRangeException(nameof(index));
		if (count < 0) throw new ArgumentOutOfRangeException(nameof(count));
		if (buffer.Length - index < count) throw new ArgumentException("Buffer length is too small");

		var i = 0;
		do
		{
			// Filling the buffer one character at a time through Read keeps illegal characters
			// out; it returns fewer than count only at end of input.
			var tmp = Read();
			if (tmp == -1) return i;
			buffer[index + i++] = (char) tmp;
		} while (i < count);

		return i;
	}

	public override int ReadBlock(char[] buffer, int index, int count)
	{
		int total = 0, current;
		do
		{
			total += current = Read(buffer, index + total, count - total);
		} while (current > 0 && total < count);

		return total;
	}

	public override string ReadLine()
	{
		var builder = new System.Text.StringBuilder();
		while (true)
		{
			var tmp = Read();
			switch (tmp)
			{
				case -1 when builder.Length > 0:
					return builder.ToString();
				case -1:
					return null;
				case '\n' or '\r':
					// A "\r\n" pair counts as one line end, so the '\n' is consumed as well.
					if (tmp == '\r' && Peek() == '\n')
						Read();
					return builder.ToString();
				default:
					builder.Append((char) tmp);
					break;
			}
		}
	}

	public override string ReadToEnd()
	{
		int current;
		var buffer = new char[4096];
		var builder = new System.Text.StringBuilder(4096);

		while ((current = Read(buffer, 0, buffer.Length)) > 0)
			builder.Append(buffer, 0, current);

		return builder.ToString();
	}
}
