// Stand-in for the survey SDK: the base its platform bridges implement (the Android bridge calls the native plug-in).
namespace iPerceptionsSDK
{
	public enum ProjectType { }

	public enum IconPosition { }

	public abstract class iPerceptionsAbstract
	{
		public abstract void iPerceptionInit();
		public abstract void iPerceptionTriggerEvents();
		public abstract void iPerceptionSetUrlVariables();
		public abstract void iPerceptionSetIconPosition(ProjectType aProjectType, IconPosition aIconPosition);
		public abstract void iPerceptionsSetShowNotification(bool aShowNotification);
		public abstract void iPerceptionSetInvitationPopUp(string aTitle, string aMessage, string aYesText, string aNoText);
		public abstract void iPerceptionsClearCache();
		public virtual void OnDestroy() { }
	}
}
