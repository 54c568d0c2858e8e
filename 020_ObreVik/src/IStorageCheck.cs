namespace ObreVik
{
	/// <summary>
	/// Free storage of the device, in bytes. CurrentDevice uses the [Implementation] class.
	/// </summary>
	public interface IStorageCheck
	{
		long GetFreeSpace();
		bool HasFreeSpace(long aRequiredSize);
	}
}
