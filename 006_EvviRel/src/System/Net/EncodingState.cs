/*
 * Encodes a string for HTML one UTF-16 code unit at a time. Each unit found in the character table
 * is written as an entity: by number when the entity is marked legacy, and by name otherwise.
 * Every other unit is copied unchanged. The instance holds only the table reference, so it keeps
 * no state between calls.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace System.Net;

// ReSharper disable once InconsistentNaming
internal class EncodingState
{
    private readonly IDictionary<char, HtmlEntity> _htmlEntitiesByCharacter;

    public EncodingState(IDictionary<char, HtmlEntity> htmlEntitiesByCharacter)
    {
        _htmlEntitiesByCharacter = htmlEntitiesByCharacter;
    }

    public void EncodeValue(string value, TextWriter output)
    {
        // HtmlEncoding's table has no surrogate keys, so characters outside the BMP pass through
        // as two unchanged units.
        foreach (var character in value)
        {
            if (_htmlEntitiesByCharacter.TryGetValue(character, out var entity))
            {
                WriteEntity(character, entity, output);
            }
            else
            {
                WriteCharacter(character, output);
            }
        }
    }

    private static void WriteCharacter(char character, TextWriter output)
    {
        output.Write(character);
    }

    private static void WriteEntity(char character, HtmlEntity entity, TextWriter output)
    {
        output.Write('&');

        // For example, '<' writes "&lt;" by name, while the legacy '\'' writes "&#39;".
        if (entity.IsLegacy)
        {
            WriteNumericEntity(character, output);
        }
        else
        {
            WriteNamedEntity(entity, output);
        }

        output.Write(';');
    }

    private static void WriteNumericEntity(char character, TextWriter output)
    {
        output.Write('#');
        // Decimal with invariant digits. For example 'ÿ' (255) gives "#255", so the full output is
        // "&#255;".
        output.Write(((int)character).ToString(CultureInfo.InvariantCulture));
    }

    private static void WriteNamedEntity(HtmlEntity entity, TextWriter output)
    {
        output.Write(entity.Entity);
    }
}
