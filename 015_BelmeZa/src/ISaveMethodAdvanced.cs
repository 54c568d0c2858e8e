/*
 * Contract for path-based saves: register callbacks, then load, save, reset or unregister a file
 * by folder, name and user-or-global flag.
 */
namespace BelmeZa
{
	public interface ISaveMethodAdvanced
	{
		void Register(SaveMethodGlobal.RegistrationInfo aInfoRegistration);
		ELoadResult LoadDataFromFile(string aPath, string aNameFile, bool aUserFile);
		void ResetDataFile(string aPath, string aNameFile, bool aUserFile);
		ESaveResult SaveDataToFile(string aPath, string aNameFile, bool aUserFile);
		void Unregister(string aPath, string aNameFile, string aManagerId, bool aUserOnly);
	}
}
