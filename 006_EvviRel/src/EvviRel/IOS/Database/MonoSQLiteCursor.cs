using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Microsoft.Data.Sqlite;
using EvviRel.AppBase.Db;

namespace EvviRel.IOS.Database
{
		/// A cursor class that wraps a SqliteDataReader. It holds the initative to open and close the reader / resource management.
	public class MonoSQLiteCursor : IMCursor, IDisposable
    {
		SqliteCommand dbcmd;
		SqliteDataReader reader;
		/// A lookup table allows us to quickly find out column indices based on the column names.
/// The table is populated in CacheColumns method.
		private Dictionary<string, int> column_table=new Dictionary<string, int>();
		
		/// Constructor for this class.
		public MonoSQLiteCursor(SqliteCommand dbcmd)
        {
			this.dbcmd = dbcmd;
			// The query runs here, and the cursor owns both the command and the reader until
			// Close.
			this.reader = dbcmd.ExecuteReader();
			CacheColumns();
		}
		
		/// Cursor Destructor
		~MonoSQLiteCursor() {
			Dispose(false);
		}
		/// Create a lookup table that maps from column_name to column_index.
		public void CacheColumns()
        {
			for(int i=0; i<reader.FieldCount; i++) {
				// Names are lowercased so lookups ignore case; two result columns whose names
				// differ only by case, or repeat, make Add throw and the constructor fails.
				column_table.Add(reader.GetName(i).ToLower(), i);
			}
		}
		
		/// Function inherited from Cursor interface. Releases the resources obtained by this cursor.
		protected virtual void Dispose(bool disposing) {
			Close();
		}
		/// Function inherited from Cursor interface. Releases the resources obtained by this cursor.
		public void Dispose() {  
    		Dispose(true);
			// Resources are already released, so the finalizer need not run.
			GC.SuppressFinalize(this);  
    	}
		/// Function inherited from Cursor interface. Move the cursor forward one position.
		/// True if the cursor moved forward one row.
		public bool Next() {
			// The reader starts before the first row, so call this once before reading any value.
			return reader.Read();
		}
		/// Function inherited from Cursor interface. Closes the underlying SqliteDataReader and SqliteCommand.
		public void Close() {
			// Fields are nulled afterwards, so a repeated Close or Dispose does nothing, while any
			// read after Close fails on the null reader.
			if(this.reader != null) reader.Dispose();
			if(this.dbcmd != null) dbcmd.Dispose();
			this.reader = null;
			this.dbcmd = null;
		}
		
		/// Function inherited from Cursor interface. Returns an Int at the given column position.
		/// Position of the column within the cursor.
/// Integer value at the given column position.
		public int GetInt(int index) {
			// A missing column or a NULL value both read as 0.
			if(index == -1 || reader.IsDBNull(index)) return 0;
			return reader.GetInt32(index);
		}
		/// Function inherited from Cursor interface. Returns an Int at the given column (name).
		/// Name of the column within the cursor.
/// Integer value at the given column.
		public int GetInt(string columnName) {
			return GetInt(GetColumnIndex(columnName));
		}
		/// Function inherited from Cursor interface. Returns an String at the given column position.
		/// Position of the column within the cursor.
/// String value at the given column position.
		public string GetString(int index) {
			if(index != -1 && !reader.IsDBNull(index)) return reader.GetString(index);
			return null;
		}
		/// Function inherited from Cursor interface. Returns an String at the given column (name).
		/// Name of the column within the cursor.
/// String value at the given column.
		public string GetString(string columnName) {
			return GetString(GetColumnIndex(columnName));
		}
		/// Function inherited from Cursor interface. Returns a Double at the given column position.
		/// Position of the column within the cursor.
/// Double value at the given column position.
		public double GetDouble(int index) {
			if(index == -1 || reader.IsDBNull(index)) return 0;
			return reader.GetDouble(index);
		}
		/// Function inherited from Cursor interface. Returns a Double at the given column (name).
		/// Name of the column within the cursor.
/// Double value at the given column.
		public double GetDouble(string columnName) {
			return GetDouble(GetColumnIndex(columnName));
		}
		
		/// Function inherited from Cursor interface. Returns a Long at the given column position.
		/// Position of the column within the cursor.
/// Long value at the given column position.
		public long GetLong(int index) {
			if(index == -1 || reader.IsDBNull(index)) return 0;
			return reader.GetInt64(index);
		}
		/// Function inherited from Cursor interface. Returns a Long at the given column (name).
		/// Name of the column within the cursor.
/// Long value at the given column.
		public long GetLong(string columnName) {
			return GetLong(GetColumnIndex(columnName));
		}
		
		/// Function inherited from Cursor interface. Returns a Byte Array at the given column position.
		/// Position of the column within the cursor.
/// Byte Array value at the given column position.
		public byte[] GetBlob(int index) {
			if(index == -1) return null;
			
			// The value is read whole: GetBytes streams a blob through pragma_table_info, which
			// the SQLCipher library here (SQLite 3.15) lacks. A null yields a zero-length array.
			return reader.IsDBNull(index) ? new byte[0] : reader.GetFieldValue<byte[]>(index);
		}
		/// Function inherited from Cursor interface. Returns a Blob at the given column (name).
		/// Name of the column within the cursor.
/// Byte Array value at the given column.
		public byte[] GetBlob(string columnName) {
			return GetBlob(GetColumnIndex(columnName));
		}

		/// Load a DateTime object in the data at the current cursor position.
		/// Index of the column that contains the Date.
/// The DateTime object
		public DateTime GetDateTime(int columnIndex)
		{
			if(columnIndex == -1 || reader.IsDBNull(columnIndex)) return DateTime.MinValue;
			
			// Dots in the stored text are turned into colons first, so a time written with dots
			// between hours, minutes and seconds still matches the format.
			return DateTime.ParseExact(
				GetString(columnIndex).Replace('.', ':'),
                "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
		}

		public DateTime GetDateTime(string columnName)
		{
			return GetDateTime(GetColumnIndex(columnName));
		}
		
		public void MoveToFirst()
        {
		}


		public int GetColumnIndex(string columnName)
        {
			int value;
			// The name is lowercased to match the keys stored by CacheColumns; an unknown name
			// gives -1, which the typed getters turn into their default.
			if(this.column_table.TryGetValue(columnName.ToLower(), out value)){
			    return value;
			} else {
			    return -1;
			}
		}
		
		public bool IsNull(int columnIndex)
        {
		    return reader.IsDBNull(columnIndex);
		}

		public bool IsNull(string columnName)
        {
		    return IsNull(GetColumnIndex(columnName));
		}

		public decimal GetDecimal(int columnIndex)
		{
			return reader.IsDBNull(columnIndex) ? 0 : reader.GetDecimal(columnIndex);
		}

		public decimal GetDecimal(string columnName)
		{
		    return GetDecimal(GetColumnIndex(columnName));
		}
		
    }
}
