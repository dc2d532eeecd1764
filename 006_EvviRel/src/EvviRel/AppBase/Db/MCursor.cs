using System;

namespace EvviRel.AppBase.Db
{
	/// <summary>
	/// Every getter has an index form and a column-name form, and GetColumnIndex turns a name into
	/// an index. The int, long, double and decimal getters return value types that cannot express a
	/// null column, so test IsNull first on nullable columns. Next returns a bool telling whether a
	/// row was reached. The cursor has Close but is also IDisposable, so a using block releases it
	/// when reading throws.
	/// </summary>
	public interface IMCursor : IDisposable
	{
		/// <summary>
		/// Next this instance.
		/// </summary>
		bool Next();

		/// <summary>
		/// Close this cursor.
		/// </summary>
		void Close();

		/// <summary>
		/// Gets the int.
		/// </summary>
		/// <returns>The int.</returns>
		/// <param name="index">Index.</param>
		int GetInt(int index);

		/// <summary>
		/// Gets the int.
		/// </summary>
		/// <returns>The int.</returns>
		/// <param name="columnName">Column name.</param>
		int GetInt(String columnName);

		/// <summary>
		/// Gets the string.
		/// </summary>
		/// <returns>The string.</returns>
		/// <param name="index">Index.</param>
		String GetString(int index);

		/// <summary>
		/// Gets the string.
		/// </summary>
		/// <returns>The string.</returns>
		/// <param name="columnName">Column name.</param>
		String GetString(String columnName);

		/// <summary>
		/// Gets the double.
		/// </summary>
		/// <returns>The double.</returns>
		/// <param name="index">Index.</param>
		double GetDouble(int index);

		/// <summary>
		/// Gets the double.
		/// </summary>
		/// <returns>The double.</returns>
		/// <param name="columnName">Column name.</param>
		double GetDouble(String columnName);

		/// <summary>
		/// Gets the long.
		/// </summary>
		/// <returns>The long.</returns>
		/// <param name="index">Index.</param>
		long GetLong(int index);

		/// <summary>
		/// Gets the long.
		/// </summary>
		/// <returns>The long.</returns>
		/// <param name="columnName">Column name.</param>
		long GetLong(String columnName);

		/// <summary>
		/// Gets the blob.
		/// </summary>
		/// <returns>The blob.</returns>
		/// <param name="index">Index.</param>
		byte[] GetBlob(int index);

		/// <summary>
		/// Gets the blob.
		/// </summary>
		/// <returns>The blob.</returns>
		/// <param name="columnName">Column name.</param>
		byte[] GetBlob(String columnName);

		/// <summary>
		/// Gets the index of the column.
		/// </summary>
		/// <returns>The column index.</returns>
		/// <param name="columnName">Column name.</param>
		int GetColumnIndex(String columnName);

		/// <summary>
		/// Determines whether this instance is null the specified columnIndex.
		/// </summary>
		/// <returns><c>true</c> if this instance is null the specified columnIndex; otherwise, <c>false</c>.</returns>
		/// <param name="columnIndex">Column index.</param>
		bool IsNull(int columnIndex);

		/// <summary>
		/// Determines whether this instance is null the specified columnName.
		/// </summary>
		/// <returns><c>true</c> if this instance is null the specified columnName; otherwise, <c>false</c>.</returns>
		/// <param name="columnName">Column name.</param>
		bool IsNull(String columnName);

		/// <summary>
		/// Gets the date time.
		/// </summary>
		/// <returns>The date time.</returns>
		/// <param name="columnIndex">Column index.</param>
		DateTime GetDateTime(int columnIndex);

		/// <summary>
		/// Gets the date time.
		/// </summary>
		/// <returns>The date time.</returns>
		/// <param name="columnName">Column name.</param>
		DateTime GetDateTime(String columnName);

		/// <summary>
		/// Gets the decimal.
		/// </summary>
		/// <returns>The decimal.</returns>
		/// <param name="columnIndex">Column index.</param>
		decimal GetDecimal(int columnIndex);

		/// <summary>
		/// Gets the decimal.
		/// </summary>
		/// <returns>The decimal.</returns>
		/// <param name="columnName">Column name.</param>
		decimal GetDecimal(String columnName);
	}

    public delegate void ProgressDelegate(int progressval);

}
