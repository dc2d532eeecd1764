/*
 * Decodes HTML character references in one input string into a TextWriter. Decode pulls entities
 * from an EntityIterator until it yields null, and it acts on each entity's Kind. Text is copied
 * as is, names are looked up in the name table, and decimal or hex numbers are parsed as 16-bit
 * values. Any name or number that cannot be resolved is written back as its original span of the
 * input, which is why the input string is kept in the state.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace System.Net;

// ReSharper disable once InconsistentNaming
internal class DecodingState
{
    private readonly string _value;
    private readonly IDictionary<string, char> _htmlEntitiesByName;

    public DecodingState(string value, IDictionary<string, char> htmlEntitiesByName)
    {
        _value = value;
        _htmlEntitiesByName = htmlEntitiesByName;
    }

    public void Decode(TextWriter output)
    {
        var entities = new EntityIterator(_value);
        while (entities.NextEntity() is { } nextEntity)
        {
            DecodeEntity(nextEntity, output);
        }
    }

    private void DecodeEntity(Entity entity, TextWriter output)
    {
        switch (entity.Kind)
        {
            case EntityKind.Text:
                WriteText(entity.Text, output);
                break;
            case EntityKind.Named:
                DecodeNamedEntity(entity, output);
                break;
            case EntityKind.Numeric:
                DecodeNumericEntity(entity, output);
                break;
            case EntityKind.HexNumeric:
                DecodeHexNumericEntity(entity, output);
                break;
        }
    }

    private static void WriteText(string text, TextWriter output)
    {
        output.Write(text);
    }

    private void DecodeNamedEntity(Entity entity, TextWriter output)
    {
        // The lookup uses the table's own comparer, and the table from HtmlEncoding is
        // case-sensitive, so "Alpha" gives 'Α' while "alpha" gives 'α'.
        if (! _htmlEntitiesByName.TryGetValue(entity.Text, out var entityChar))
        {
            WriteRaw(entity, output);
            return;
        }

        output.Write(entityChar);
    }

    private void DecodeNumericEntity(Entity entity, TextWriter output)
    {
        DecodeNumber(entity, output, NumberStyles.Integer);
    }

    private void DecodeHexNumericEntity(Entity entity, TextWriter output)
    {
        DecodeNumber(entity, output, NumberStyles.AllowHexSpecifier);
    }

    private void DecodeNumber(Entity entity, TextWriter output, NumberStyles styles)
    {
        // The value must fit in 0–65535. For example, hex "E9" and decimal "233" both write 'é',
        // while "70000" fails to parse and is written raw. NumberStyles.Integer also accepts
        // surrounding whitespace and a leading sign.
        if (! ushort.TryParse(entity.Text, styles, CultureInfo.InvariantCulture, out var number))
        {
            WriteRaw(entity, output);
            return;
        }

        output.Write((char)number);
    }

    private void WriteRaw(Entity entity, TextWriter output)
    {
        // Start and End index into the kept input, so the unresolved entity comes out exactly as
        // it was written.
        WriteText(_value.Substring(entity.Start, entity.End - entity.Start), output);
    }
}
