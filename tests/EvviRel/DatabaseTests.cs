/*
 * Runs two tests against LOSqliteDB, each on a database in its own new temp directory that the
 * finally block deletes recursively, even when an assertion fails. The first builds the table from
 * the Part attributes and fills it through a compiled insert. It reads the rows back through
 * DBUtils and then checks the file's first bytes. The second checks the depth counting of nested
 * transactions through InTransaction and the rows that survive.
 */
using System;
using System.IO;
using EvviRel.AppBase.Db;
using EvviRel.IOS.Database;
using Xunit;

namespace Tests.EvviRel
{
    public class DatabaseTests
    {
        /// <summary>
        /// AutoIncrementalId(true) leaves Id to the database, so inserts leave it unset and read
        /// back 1 and 2; Name lives in column part_name with its own index, and the Transient Note
        /// is never written.
        /// </summary>
        [TableName("tbtestpart")]
        [AutoIncrementalId(true)]
        public class Part
        {
            public int Id { get; set; }

            [Column("part_name"), Indexed(Name = "TestPart_Name")]
            public string Name { get; set; }

            public double Price { get; set; }

            public DateTime Added { get; set; }

            /// <summary>
            /// Nullable so an unset count is stored as NULL: the first row reads back null, the
            /// second 3.
            /// </summary>
            public int? Count { get; set; }

            [Transient]
            public string Note { get; set; }
        }

        // LOSqliteDB opens an encrypted (SQLCipher) file with its key, the table comes from the
        // TableName/Column/Indexed attributes, inserts (in and after a transaction) get their ids
        // from the database, and the rows read back into the class; the file on disk carries no
        // plain SQLite header.
        [Fact]
        public void EncryptedDatabaseCreatesTableFromAttributesAndReadsBackWhatItWrote()
        {
            // The "N" format gives 32 hex digits without dashes, so every run gets a directory
            // name of its own.
            var dir = Path.Combine(Path.GetTempPath(), "evvirel-dbtest-" + Guid.NewGuid().ToString("N"));
            try
            {
                var db = new LOSqliteDB(Path.Combine(dir, "app.database"));
                var meta = EntityTableMetadataCache.Get(typeof(Part));
                Assert.True(db.ExecSql(meta.CreateTableSql()));

                // The statement is compiled inside a transaction and used again after the commit.
                using (var insert = new CompiledInsertStatement(db, typeof(Part)))
                {
                    db.StartTransaction();
                    insert.BindValues(new Part { Name = "Bolt M6", Price = 1.25, Added = new DateTime(2026, 3, 4, 5, 6, 7), Note = "not stored" });
                    Assert.Equal(1, insert.ExecuteInsert());
                    db.CommitTransaction();
                    insert.BindValues(new Part { Name = "Nut M6", Price = 0.5, Count = 3 });
                    // The second insert runs after the commit on the same compiled statement and
                    // gets the next id, 2.
                    Assert.Equal(2, insert.ExecuteInsert());
                }

                using (var cursor = db.ExecuteQuery("select * from tbtestpart"))
                {
                    Assert.True(cursor.Next());
                    // Maps the current row's columns to Part's properties, so part_name fills Name
                    // and the unstored Note stays null.
                    var part = DBUtils.InstantiateFromCursor<Part>(cursor);
                    Assert.Equal(1, part.Id);
                    Assert.Equal("Bolt M6", part.Name);
                    Assert.Equal(1.25, part.Price);
                    Assert.Equal(new DateTime(2026, 3, 4, 5, 6, 7), part.Added);
                    Assert.Null(part.Count);
                    Assert.Null(part.Note);
                    Assert.True(cursor.Next());
                    Assert.Equal(3, DBUtils.InstantiateFromCursor<Part>(cursor).Count);
                    Assert.False(cursor.Next());
                }
                // Closed before the file is opened, so the header is read from what the database
                // wrote out.
                db.Close();

                var header = new byte[16];
                // The header is read from app.sqlite next to the path handed to LOSqliteDB, so the
                // test relies on the data being stored under that name.
                using (var file = File.OpenRead(Path.Combine(dir, "app.sqlite")))
                    file.Read(header, 0, header.Length);
                // A plain SQLite file begins with the 16 bytes "SQLite format 3\0"; any other
                // start shows the content is encrypted.
                Assert.NotEqual("SQLite format 3\0", System.Text.Encoding.ASCII.GetString(header));
            }
            finally
            {
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
            }
        }

        // Transactions nest: an inner commit leaves the transaction open, only the outermost one
        // writes; a rollback at any depth discards the whole transaction.
        [Fact]
        public void NestedTransactionsCommitAtTheOutermostLevelAndRollbackDiscardsAll()
        {
            var dir = Path.Combine(Path.GetTempPath(), "evvirel-dbtest-" + Guid.NewGuid().ToString("N"));
            try
            {
                var db = new LOSqliteDB(Path.Combine(dir, "tx.database"));
                Assert.True(db.ExecSql("create table t (id integer primary key, v text)"));

                db.StartTransaction();
                db.StartTransaction();
                Assert.True(db.ExecSql("insert into t (v) values ('kept')"));
                // Depth goes 2 → 1 here, so nothing is written yet and InTransaction stays true;
                // the next commit (1 → 0) writes "kept".
                db.CommitTransaction();
                Assert.True(db.InTransaction());
                db.CommitTransaction();
                Assert.False(db.InTransaction());

                db.StartTransaction();
                db.StartTransaction();
                Assert.True(db.ExecSql("insert into t (v) values ('dropped')"));
                // The rollback at depth 2 ends the whole transaction at once, so InTransaction is
                // already false.
                db.RollbackTransaction();
                Assert.False(db.InTransaction());
                // A commit with no transaction open must not throw, and it must not bring back the
                // dropped row.
                db.CommitTransaction();

                using (var cursor = db.ExecuteQuery("select v from t"))
                {
                    Assert.True(cursor.Next());
                    Assert.Equal("kept", cursor.GetString("v"));
                    Assert.False(cursor.Next());
                }
                db.Close();
            }
            finally
            {
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
            }
        }
    }
}
