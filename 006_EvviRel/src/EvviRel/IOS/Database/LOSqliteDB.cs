/*
 * Opens a SQLCipher database file named after an identifier and serves it through the IDatabase
 * contract for SQL execution, queries, prepared statements and nested transactions. The
 * constructor first opens the file with a key, falls back to a keyless open when SQLite reports
 * the file is not a database, and deletes and recreates the file when its crypto format is
 * rejected. Transactions are counted: only the outermost StartTransaction begins one, and only the
 * matching outermost CommitTransaction commits it. A rollback at any depth rolls back and resets
 * the count.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Log;
using Microsoft.Data.Sqlite;
using System;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;

namespace EvviRel.IOS.Database
{
    public sealed class LOSqliteDB : IDatabase, IDisposable
    {
		LOSqliteConnection conn;
        int numTransactions = 0;

        /// <summary>
        /// Runs once before the first instance is built, so the cipher provider is set up before
        /// any connection opens.
        /// </summary>
        static LOSqliteDB()
        {
            SqlCipherProvider.Init();
        }

        public LOSqliteDB(string identifier)
        {
            // For example "data/user.db" becomes "data/user.sqlite", and a name with no extension
            // gets ".sqlite" appended.
            var path = Path.ChangeExtension(identifier, ".sqlite");
			Directory.CreateDirectory(Path.GetDirectoryName(path));

            var encConnectionString = new SqliteConnectionStringBuilder {
                DataSource = "file:" + path + "?mode=rwc&_cryptoAPI=1",
                Password = "deadbeef",
                Pooling = false //需要手工管理dispose
            }.ToString();

            try
            {
                this.conn = new LOSqliteConnection(encConnectionString);

                this.conn.Open();
                // A failure here or in Open falls through to the catch blocks below, which choose
                // another way to open the file.
                using (var cmd = this.CreateCommand(ConstantStrings.SqliteEncryptionCommand))
                {
					cmd.ExecuteNonQuery();
                }
            }
            catch (SqliteException sqlEx)
            {
                if (sqlEx.SqliteErrorCode == 26) //SQLITE_NOTADB
                {
                    //use old database
                    var noEncConnectionString = new SqliteConnectionStringBuilder {
                        DataSource = "file:" + path + "?mode=rw&_cryptoAPI=1",
                        Password = "",
                        Pooling = false //需要手工管理dispose
                    }.ToString();

                    this.conn = new LOSqliteConnection(noEncConnectionString);
                    this.conn.Open();
                    ExecSql("PRAGMA user_version = 2");
                }
            }
            catch (Exception ex)
            {
                // The error is matched by its message text; the file and its contents are deleted,
                // and a new file is opened without a key.
                if (ex.Message != null && ex.Message.Contains("Unsupported or invalid crypto format."))
                {
                    //out of date database
                    File.Delete(path);

                    var connectionString = new SqliteConnectionStringBuilder {
                        DataSource = "file:" + path,
                        Pooling = false //需要手工管理dispose
                    }.ToString();
                    this.conn = new LOSqliteConnection(connectionString);

                    this.conn.Open();
                }
                else
                    throw;
            }

            // SQLite turns "X REGEXP Y" into a call with Y first, so "name REGEXP '^a'" runs
            // Regex.IsMatch(name, "^a").
            this.conn.CreateFunction<string, string, bool>("REGEXP", (query, input) => Regex.IsMatch(input, query));

            // This runs on every open and goes through ExecSql, so a failure is logged rather than
            // thrown.
            ExecSql("DROP INDEX IF EXISTS l_track");
        }

        /// <summary>
        /// The key the database was opened with ("" for a plain database). SQLCipher attaches a
        /// database named without a key with the main database's derived key and salt, which a
        /// database made elsewhere does not share, so DatabasePool attaches such a file with this key.
        /// </summary>
        public string Password => new SqliteConnectionStringBuilder(conn.ConnectionString).Password;

        SqliteCommand CreateCommand(string commandText)
        {
            var comm = conn.CreateCommand();
            comm.CommandType = CommandType.Text;
            comm.CommandText = commandText;
            return comm;
        }

		public void Dispose()
		{
			conn.Dispose();
		}

        public override bool InTransaction()
        {
            return this.conn.GetActiveTransaction() != null;
        }

		public SqliteTransaction CurrentTransaction
		{
			get { return conn.GetActiveTransaction(); }
		}

		bool IncreaseTransaction()
		{
            // This returns true only when the count goes from 0 to 1, which is the outermost
            // start.
            ++numTransactions;
            return numTransactions == 1;
        }

		bool DecreaseTransaction()
		{
			// The count never goes below zero. After two starts, the first commit brings it to 1
			// and returns false, and the second brings it to 0 and commits.
			if (numTransactions > 0)
				--numTransactions;
            return numTransactions == 0;
		}

		override public void StartTransaction()
		{
			if (!IncreaseTransaction())
				return;

			conn.BeginTransaction();
		}

		override public void CommitTransaction()
		{
			// This returns before the counter is touched, so a stray commit leaves the nesting
			// depth as it was.
			if (CurrentTransaction == null)
			{
				Logger.warn ("CommitTransaction should not be called outside StartTransation!");
				Logger.error (Environment.StackTrace);
				return;
			}

			if (!DecreaseTransaction())
				return;

			CurrentTransaction.Commit();
		}

		override public void RollbackTransaction()
		{
			if (CurrentTransaction == null)
			{
				Logger.warn ("RollbackTransaction should not be called outside StartTransation!");
				Logger.error (Environment.StackTrace);
				return;
			}

			// Every nesting level is dropped at once, not just the innermost one.
			numTransactions = 0;

			CurrentTransaction.Rollback();
		}

		override public bool ExecSql(string sql)
		{
			// SQL errors are logged and reported as false; they are never thrown to the caller.
			using (var cmd = CreateCommand (sql))
				try {
					cmd.ExecuteNonQuery();
					return true;
				} catch (Exception e) {
					Logger.error (e);
				}
			return false;
		}

		override public IMCursor ExecuteQuery(string sql)
		{
			var cmd = conn.CreateCommand ();
			cmd.CommandText = sql;
			// The command is not disposed here; the cursor receives it.
			return new MonoSQLiteCursor (cmd);
		}

		override public void Close()
		{
			conn.Dispose ();
		}

		override public IMCompiledStatement CompileSql(string query)
		{
			return new TDbPreparedStatement (conn, query, true, null);
		}

		public long LastInsertId()
		{
			// SQLite returns the row id as a 64-bit integer, so the unboxing cast to long matches
			// it.
			using (var cmd = new SqliteCommand ("SELECT last_insert_rowid()", conn))
				return (long)cmd.ExecuteScalar ();
		}

    }
}
