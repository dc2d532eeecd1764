/*
 * Wrappers over code map query rows that keep every column in the field dictionary of BaseClass.
 * Each property reads its column through Deserializer and writes it back with SetField under the
 * column's name, so a property only sees data stored under exactly that key. The cursor
 * constructors copy the named columns of the current IMCursor row into a dictionary and hand it to
 * Initialize. CodeMapEntry serves the short caption and code lists that CodeMapStorage builds, and
 * CodeMapRow the full table row.
 */
using System.Collections.Generic;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using MOT.Query;
using MOT.Sql;

namespace MOT.Storage
{

    /// <summary>
    /// Short list item: caption text, a code and up to three additional info strings.
    /// </summary>
    public class CodeMapEntry : BaseClass
    {
        public int Id { get => Deserializer.Int(GetField("id")); set => SetField("id", value); }
        /// <summary>
        /// The text shown for the entry lives in the caption column.
        /// </summary>
        public string text { get => Deserializer.String(GetField("caption")); set => SetField("caption", value); }
        
        /// <summary>
        /// GetLastLOV selects codevalue as code, and GetDistinct puts the chosen field into both
        /// caption and code, so this reads whichever value the query aliased.
        /// </summary>
        public string code { get => Deserializer.String(GetField("code")); set => SetField("code", value); }
        public string AditionalInfo { get => Deserializer.String(GetField("additionalinfo")); set => SetField("additionalinfo", value); }
        public string AditionalInfo2 { get => Deserializer.String(GetField("additionalinfo2")); set => SetField("additionalinfo2", value); }
        public string AditionalInfo3 { get => Deserializer.String(GetField("additionalinfo3")); set => SetField("additionalinfo3", value); }

        /// <summary>
        /// Blank entry built without a database row: id 0, caption "-" and every other column an
        /// empty string.
        /// </summary>
        public CodeMapEntry()
        {
            var d = new Dictionary<string, object>
            {
                { "id", 0 },
                { "caption", "-" },
                { "code", "" },
                { "additionalinfo", "" },
                { "additionalinfo2", "" },
                { "additionalinfo3", "" }
            };

            Initialize(d);
        }

        /// <summary>
        /// Reads the six columns from the cursor's current row; the caller advances the cursor with
        /// Next before each call, as CodeMapStorage does.
        /// </summary>
        internal CodeMapEntry(IMCursor c)
        {
            var d = new Dictionary<string, object>
            {
                { "id", c.GetInt("id") },
                { "caption", c.GetString("caption") },
                { "code", c.GetString("code") },
                { "additionalinfo", c.GetString("additionalinfo") },
                { "additionalinfo2", c.GetString("additionalinfo2") },
                { "additionalinfo3", c.GetString("additionalinfo3") }
            };
            Initialize(d);
        }
    }

    /// <summary>
    /// Full row of the code map table: the logic name that SearchFilter filters on, ten generic
    /// fields, the code value, caption, display order and three additional info strings.
    /// </summary>
    public class CodeMapRow : BaseClass
    {

        public int Id { get => Deserializer.Int(GetField("Id")); set => SetField("Id", value); }
        
        public string Logicname { get => Deserializer.String(GetField("logicname")); set => SetField("logicname", value); }
        public string Field1 { get => Deserializer.String(GetField("field1")); set => SetField("field1", value); }

        public string Field2 { get => Deserializer.String(GetField("field2")); set => SetField("field2", value); }

        public string Field3 { get => Deserializer.String(GetField("field3")); set => SetField("field3", value); }

        public string Field4 { get => Deserializer.String(GetField("field4")); set => SetField("field4", value); }

        public string Field5 { get => Deserializer.String(GetField("field5")); set => SetField("field5", value); }

        public string Field6 { get => Deserializer.String(GetField("field6")); set => SetField("field6", value); }

        public string Field7 { get => Deserializer.String(GetField("field7")); set => SetField("field7", value); }

        public string Field8 { get => Deserializer.String(GetField("field8")); set => SetField("field8", value); }

        public string Field9 { get => Deserializer.String(GetField("field9")); set => SetField("field9", value); }

        public string Field10 { get => Deserializer.String(GetField("field10")); set => SetField("field10", value); }

        public string Codevalue { get => Deserializer.String(GetField("codevalue")); set => SetField("codevalue", value); }

        public string Caption { get => Deserializer.String(GetField("caption")); set => SetField("caption", value); }

        /// <summary>
        /// Display order; the storage queries sort by showSequence and then by caption.
        /// </summary>
        public int ShowSequence { get => Deserializer.Int(GetField("showSequence")); set => SetField("showSequence", value); }

        public string AddiotnalInfo { get => Deserializer.String(GetField("additionalinfo")); set => SetField("additionalinfo", value); }
        public string AddiotnalInfo2 { get => Deserializer.String(GetField("additionalinfo2")); set => SetField("additionalinfo2", value); }
        public string AddiotnalInfo3 { get => Deserializer.String(GetField("additionalinfo3")); set => SetField("additionalinfo3", value); }

        /// <summary>
        /// Copies all eighteen columns of the cursor's current row, reading id and showSequence as
        /// integers and the rest as strings.
        /// </summary>
        internal CodeMapRow(IMCursor c)
        {

            var d = new Dictionary<string, object>
            {
                { "id", c.GetInt("id") },
                { "logicname", c.GetString("logicname") },
                { "field1", c.GetString("field1") },
                { "field2", c.GetString("field2") },
                { "field3", c.GetString("field3") },
                { "field4", c.GetString("field4") },
                { "field5", c.GetString("field5") },
                { "field6", c.GetString("field6") },
                { "field7", c.GetString("field7") },
                { "field8", c.GetString("field8") },
                { "field9", c.GetString("field9") },
                { "field10", c.GetString("field10") },
                { "codevalue", c.GetString("codevalue") },
                { "caption", c.GetString("caption") },
                { "showSequence", c.GetInt("showSequence") },
                {"additionalinfo" , c.GetString("additionalinfo")},
                { "additionalinfo2", c.GetString("additionalinfo2") },
                { "additionalinfo3", c.GetString("additionalinfo3") }

            };

                Initialize(d);

        }
    }
}
