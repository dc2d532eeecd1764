/*
 * Abstracts file access: checking, reading, renaming and removing files, a parallel set of
 * operations on temporary files, opening files or folders, and building temporary file names for
 * attachments identified by owner and id.
 */
using System.Collections.Generic;

namespace EvviRel.AppBase;

public interface IFileSystemService
{
	List<string> GetTraceFileNames();

	bool FileExists(string path);

	long FileSize(string name);

	byte[] ReadFile(string name);

	bool ExistsTmpFile(string name);

	byte[] ReadTmpFile(string name);

	/// <summary>
	/// The optional path defaults to null, so callers may give only a name and a body.
	/// </summary>
	void WriteTpmFile(string name, byte[] body, string path = null);

	bool RenameTmpFile(string oldname, string newname);

	MOTFileInfo CreateTmpFile(string name);

	void RenameFile(string old, string newz);

	void RemoveFile(string path);

	void RemoveTmpFile(string name);

	void OpenFile(string name, byte[] body, string path = null);

	void OpenFolder(string folderPath);

	string GetFullTempPath(string name);

	void RemoveAllAttachmentTempFiles();

	void RemoveTaskAttachmentTempFiles(int taskId, int taskClassId);

	/// <summary>
	/// Callers may omit the extension and the version number, which then arrive as null and 0.
	/// </summary>
	string buildtempFilename(long ownerId, int ownerCid, long Id, string attachmentName, string attachmentExtension = null, int versionNr = 0);
}
