namespace EvviRel.IOS.Database
{
	internal static class ConstantStrings
	{
		/// <summary>
		/// First read after opening with the key: it fails with SQLITE_NOTADB (26) when the file
		/// cannot be read with that key.
		/// </summary>
		public const string SqliteEncryptionCommand = "SELECT count(*) FROM sqlite_master;";
	}
}
