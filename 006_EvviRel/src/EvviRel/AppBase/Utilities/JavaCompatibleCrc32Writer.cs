/*
 * Folds values into a running checksum. Each value is first turned into bytes: numbers are written
 * most-significant byte first, and strings and chars are UTF-8 encoded. Typed Update overloads and
 * the object overload both send values to the same static handlers. The object overload finds its
 * handler through a table keyed by runtime type. Every Update returns the writer, so calls can be
 * chained. Value reads the checksum of all bytes fed since construction or the last Clear.
 */
using System;
using System.Collections.Generic;

namespace EvviRel.AppBase.Utilities;

public class JavaCompatibleCrc32Writer()
{
    /// <summary>
    /// BitConverter yields machine byte order, so on little-endian hosts the array is reversed to
    /// put the most significant byte first, and on big-endian hosts it is already in that order and
    /// left as is. Example: int 1 becomes 00 00 00 01.
    /// </summary>
    private static readonly Action<byte[]> _peEndianSwapArrayHandler = BitConverter.IsLittleEndian ? Array.Reverse : _ableSuggestion => { };

    /// <summary>
    /// Per-instance running state; every Update appends to it and Clear resets it.
    /// </summary>
    private readonly Crc32Hasher _peWriteHasher = new Crc32Hasher();

    /// <summary>
    /// Static dispatch table filled once by the static constructor and shared by all instances,
    /// used only by Update(object).
    /// </summary>
    private static readonly Dictionary<Type, Action<Crc32Hasher, object>> _peTypeHandlers;

    static JavaCompatibleCrc32Writer()
    {
        _peTypeHandlers = new Dictionary<Type, Action<Crc32Hasher, object>>();

        _peTypeHandlers.Add(typeof(string), _tallyHandleString);
        _peTypeHandlers.Add(typeof(long), _roleHandleLong);
        _peTypeHandlers.Add(typeof(double), _solutionHandleDouble);
        _peTypeHandlers.Add(typeof(DateTime), _workHandleDateTime);
        _peTypeHandlers.Add(typeof(float), _pairHandleFloat);
        _peTypeHandlers.Add(typeof(ulong), _taskHandleULong);
        _peTypeHandlers.Add(typeof(ushort), _wantHandleUShort);
        _peTypeHandlers.Add(typeof(uint), _thisHandleUInt);
        _peTypeHandlers.Add(typeof(int), _mostHandleInt);
        _peTypeHandlers.Add(typeof(char), _piSubmitHandlerA);
        _peTypeHandlers.Add(typeof(byte[]), _weSubmitHandlerBytes);
        _peTypeHandlers.Add(typeof(byte), _pieceHandleByte);
        _peTypeHandlers.Add(typeof(short), _yearHandleShort);
    }

    public ulong Value => _peWriteHasher.Value;

    public JavaCompatibleCrc32Writer Clear()
    {
        _peWriteHasher.Reset();
        return this;
    }

    public JavaCompatibleCrc32Writer Update(object obj)
    {
        if (obj == null)
            return this;

        Action<Crc32Hasher, object> handler;
        // Lookup uses the exact runtime type, so a boxed bool, decimal or sbyte has no entry and
        // throws here, even though Update(bool) exists.
        if (!_peTypeHandlers.TryGetValue(obj.GetType(), out handler))
            throw new ArgumentException("Object of type " + obj.GetType() + " not supported.");

        handler(_peWriteHasher, obj);

        return this;
    }

    public JavaCompatibleCrc32Writer Update(bool b)
    {
        // A bool is hashed as a four-byte int, so true gives 00 00 00 01 and matches Update(1).
        _mostHandleInt(_peWriteHasher, b ? 1 : 0);
        return this;
    }

    public JavaCompatibleCrc32Writer Update(char ch)
    {
        _piSubmitHandlerA(_peWriteHasher, ch);
        return this;
    }
    public JavaCompatibleCrc32Writer Update(byte b)
    {
        _pieceHandleByte(_peWriteHasher, b);
        return this;
    }

    public JavaCompatibleCrc32Writer Update(short s)
    {
        _yearHandleShort(_peWriteHasher, s);
        return this;
    }

    public JavaCompatibleCrc32Writer Update(ushort s)
    {
        _wantHandleUShort(_peWriteHasher, s);
        return this;
    }

    public JavaCompatibleCrc32Writer Update(int i)
    {
        _mostHandleInt(_peWriteHasher, i);
        return this;
    }

    public JavaCompatibleCrc32Writer Update(uint i)
    {
        _thisHandleUInt(_peWriteHasher, i);
        return this;
    }

    public JavaCompatibleCrc32Writer Update(long l)
    {
        _roleHandleLong(_peWriteHasher, l);
        return this;
    }

    public JavaCompatibleCrc32Writer Update(ulong l)
    {
        _taskHandleULong(_peWriteHasher, l);
        return this;
    }

    public JavaCompatibleCrc32Writer Update(float f)
    {
        _pairHandleFloat(_peWriteHasher, f);
        return this;
    }

    public JavaCompatibleCrc32Writer Update(double d)
    {
        _solutionHandleDouble(_peWriteHasher, d);
        return this;
    }

    public JavaCompatibleCrc32Writer Update(string s)
    {
        // Null is replaced by the empty string, which encodes to zero bytes, so it leaves the
        // checksum unchanged.
        _tallyHandleString(_peWriteHasher, s ?? string.Empty);
        return this;
    }

    public JavaCompatibleCrc32Writer Update(byte[] buffer)
    {
        _weSubmitHandlerBytes(_peWriteHasher, buffer);
        return this;
    }

    public JavaCompatibleCrc32Writer Update(byte[] buffer, int start, int count)
    {
        // A null buffer is ignored; start and count go straight to the hasher unchecked here.
        if (buffer == null)
            return this;

        _peWriteHasher.Update(buffer, start, count);
        return this;
    }

    public JavaCompatibleCrc32Writer Update(DateTime dt)
    {
        _workHandleDateTime(_peWriteHasher, dt);
        return this;
    }

    private static void _piSubmitHandlerA(Crc32Hasher _taskPerformHasher, object _valuePresentValue)
    {
        // UTF-8 makes the width vary: 'A' adds the single byte 41, while 'é' adds C3 A9.
        _taskPerformHasher.Update(System.Text.Encoding.UTF8.GetBytes(new char[] { (char)_valuePresentValue }));
    }

    private static void _pieceHandleByte(Crc32Hasher _taskPerformHasher, object _valuePresentValue)
    {
        // A single byte has no order to fix, so no swap is applied.
        _taskPerformHasher.Update((byte)_valuePresentValue);
    }

    private static void _yearHandleShort(Crc32Hasher _taskPerformHasher, object _valuePresentValue)
    {
        // Two bytes, most significant first: -2 becomes FF FE.
        var checkType = BitConverter.GetBytes((short)_valuePresentValue);
        _peEndianSwapArrayHandler(checkType);
        _taskPerformHasher.Update(checkType);
    }

    private static void _wantHandleUShort(Crc32Hasher _taskPerformHasher, object _valuePresentValue)
    {
        byte[] _piWhyByte = BitConverter.GetBytes((ushort)_valuePresentValue);
        _peEndianSwapArrayHandler(_piWhyByte);
        _taskPerformHasher.Update(_piWhyByte);
    }

    private static void _mostHandleInt(Crc32Hasher _taskPerformHasher, object _valuePresentValue)
    {
        var serialized = BitConverter.GetBytes((int)_valuePresentValue);
        _peEndianSwapArrayHandler(serialized);
        _taskPerformHasher.Update(serialized);
    }

    private static void _thisHandleUInt(Crc32Hasher _taskPerformHasher, object _valuePresentValue)
    {
        byte[] serialized = BitConverter.GetBytes((uint)_valuePresentValue);
        _peEndianSwapArrayHandler(serialized);
        _taskPerformHasher.Update(serialized);
    }

    private static void _roleHandleLong(Crc32Hasher _taskPerformHasher, object _valuePresentValue)
    {
        byte[] serialized = BitConverter.GetBytes((long)_valuePresentValue);
        _peEndianSwapArrayHandler(serialized);
        _taskPerformHasher.Update(serialized);
    }

    private static void _taskHandleULong(Crc32Hasher _taskPerformHasher, object _valuePresentValue)
    {
        byte[] serialized = BitConverter.GetBytes((ulong)_valuePresentValue);
        _peEndianSwapArrayHandler(serialized);
        _taskPerformHasher.Update(serialized);
    }

    private static void _pairHandleFloat(Crc32Hasher _taskPerformHasher, object _valuePresentValue)
    {
        // The IEEE 754 bit pattern is hashed most significant byte first, so 1.0f adds 3F 80 00
        // 00.
        byte[] serialized = BitConverter.GetBytes((float)_valuePresentValue);
        _peEndianSwapArrayHandler(serialized);
        _taskPerformHasher.Update(serialized);
    }

    private static void _solutionHandleDouble(Crc32Hasher _taskPerformHasher, object _valuePresentValue)
    {
        byte[] serialized = BitConverter.GetBytes((double)_valuePresentValue);
        _peEndianSwapArrayHandler(serialized);
        _taskPerformHasher.Update(serialized);
    }

    private static void _tallyHandleString(Crc32Hasher _taskPerformHasher, object _valuePresentValue)
    {
        string checkType = _valuePresentValue as string;
        // No length or terminator is written, so "ab" then "c" hashes the same as "a" then "bc".
        _taskPerformHasher.Update(System.Text.Encoding.UTF8.GetBytes(checkType));
    }

    private static void _weSubmitHandlerBytes(Crc32Hasher _taskPerformHasher, object _valuePresentValue)
    {
        byte[] checkType = _valuePresentValue as byte[];
        // The whole array is hashed with no length prefix, so consecutive arrays simply
        // concatenate.
        _taskPerformHasher.Update(checkType, 0, checkType.Length);
    }

    private static void _workHandleDateTime(Crc32Hasher _taskPerformHasher, object _valuePresentValue)
    {
        DateTime checkType = (DateTime)_valuePresentValue;

        // The date is reduced to the long returned by DateTimeUtils.ToJavaMillis and hashed as
        // eight bytes, so two dates that map to the same long hash the same.
        _roleHandleLong(_taskPerformHasher, DateTimeUtils.ToJavaMillis(checkType));
    }
}
