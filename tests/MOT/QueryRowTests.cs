using MOT.Query;
using MOT.Sql;
using MOT.Sql.lov;
using Xunit;

namespace Tests.MOT
{
    public class QueryRowTests
    {
        // The server answers a named query with typed columns (names in its own case) and rows
        // that may leave a column out; each row becomes the query's typed row class, whose
        // properties read and write their named fields whatever the case of the column.
        [Fact]
        public void ServerRowsBecomeTypedRowsReadAndWrittenByFieldName()
        {
            var request = new QueryRequest { QueryID = "MOT.Sql.lov.QrLovEntry" };
            var result = new QueryResult(request,
                "<QueryResult><errorCode>0</errorCode><rowCount>2</rowCount>" +
                "<metadata><meta colid=\"1\" type=\"int\">ID</meta><meta colid=\"2\" type=\"string\">CODE</meta>" +
                "<meta colid=\"3\" type=\"int\">FATHERID</meta><meta colid=\"4\" type=\"string\">TEXT</meta></metadata>" +
                "<data><row><col colid=\"1\">7</col><col colid=\"2\">RED</col><col colid=\"4\">Red</col></row>" +
                "<row><col colid=\"1\">8</col><col colid=\"2\">DARK</col><col colid=\"3\">7</col><col colid=\"4\">Dark red</col></row></data>" +
                "</QueryResult>");

            var rows = BaseClass.ParseResultList<QrLovEntry>(result);

            Assert.Equal(2, rows.Count);
            Assert.Equal(2, rows.DBRowCount);
            Assert.Equal(7, rows[0].Id);
            Assert.Equal("RED", rows[0].Code);
            Assert.Null(rows[0].FatherId);
            Assert.Equal(7, rows[1].FatherId);
            Assert.Equal("Dark red", rows[1].Text);

            string changed = null;
            rows[1].PropertyChanged += (s, e) => changed = e.PropertyName;
            rows[1].Text = "Crimson";
            Assert.Equal("Text", changed);
            Assert.Equal("Crimson", rows[1].GetField("TEXT"));
            Assert.Equal(4, rows[1].FieldMap.Count);

            // The result can be read again from its first row.
            Assert.True(result.getNext());
            Assert.Equal(7, result.GetRowMap()["ID"]);
        }
    }
}
