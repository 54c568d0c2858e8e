// Engine stand-in: ISerializationCallbackReceiver; OnAfterDeserialize is called after loading and Instantiate.
namespace UnityEngine
{
	public interface ISerializationCallbackReceiver
	{
		void OnBeforeSerialize();
		void OnAfterDeserialize();
	}
}
