/*
 * Result codes and the backend contract for saving, loading, probing and deleting registered save
 * files. SaveMethodGlobal passes an ISaveLoadMethods implementation a resolved file path and the
 * registrations stored under that file, which carry the load, save and reset callbacks for it.
 * Each enum has its own numbering, so the same integer means different things in different enums:
 * 3 is FileNotFound in ESaveResult and ELoadResult but ReadWriteInstanceNull in EFileExistsResult
 * and EDeleteResult.
 */
using System.Collections;
using System.Collections.Generic;

namespace BelmeZa
{
	public enum ESaveResult
	{
		Success = 0,
		CurrentUserNotSelected = 1,
		ReadWriteInstanceNull = 2,
		FileNotFound = 3,
		ReadFileError = 4,
		WriteFileError = 5,
		CreateDirectoryError = 6,
		SaveFunctionNull = 7,
		NotEnoughFreeStorageSpace = 8,
		NoRegistrationForFile = 9,
	}
	
	public enum ELoadResult
    {
        Success = 0,
        CurrentUserNotSelected = 1,
        ReadWriteInstanceNull = 2,
        FileNotFound = 3,
        ReadFileError = 4,
		NoRegistrationForFile = 5,
	}

	public enum EFileExistsResult
	{
		FileExists = 0,
		CurrentUserNotSelected = 1,
		FileNotFound = 2,
		ReadWriteInstanceNull = 3,
		NoRegistrationForFile = 4,
	}
	
	public enum EDeleteResult
	{
		Success = 0,
		CurrentUserNotSelected = 1,
		FileNotFound = 2,
		ReadWriteInstanceNull = 3,
		NoRegistrationForFile = 4,
	}

	public interface ISaveLoadMethods
	{
		ESaveResult SaveToFile(string aPath, List<SaveMethodGlobal.RegistrationInfo> aRegsData);
		ESaveResult SavePartialToFile(string aPath, string aManagerId, List<SaveMethodGlobal.RegistrationInfo> aRegsData);

		ELoadResult LoadFromFile(string aPath, List<SaveMethodGlobal.RegistrationInfo> aRegsData);
		IEnumerator LoadFromFileAsync(string aPath, List<SaveMethodGlobal.RegistrationInfo> aRegsData);
		ELoadResult LoadPartialFromFile(string aPath, string aManagerId, List<SaveMethodGlobal.RegistrationInfo> aRegsData);
		IEnumerator LoadPartialFromFileAsync(string aPath, string aManagerId, List<SaveMethodGlobal.RegistrationInfo> aRegsData);

		EFileExistsResult FileExists(string aPath, List<SaveMethodGlobal.RegistrationInfo> aRegsData);
		EDeleteResult DeleteFile(string aPath, List<SaveMethodGlobal.RegistrationInfo> aRegsData);
	}
}
