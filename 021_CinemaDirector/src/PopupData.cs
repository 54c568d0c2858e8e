/*
 * Holds one request for a popup that waits its turn: the screen to show, its screen resource, a
 * priority and an init payload that is handed to the screen as is. The three static helpers differ
 * only in the priority they set.
 */
using BelmeZa;

public class PopupData
{
	private EScreen m_ScreenToDisplay;
	private RData m_ScreenRData;
	private PopupPriority m_Priority;
	private object m_InitInfo;

	public PopupData(EScreen aScreen, PopupPriority aPriority = PopupPriority.NORMAL, object aInitInfo = null)
	{
		m_ScreenToDisplay = aScreen;
		m_Priority = aPriority;
		m_InitInfo = aInitInfo;
		// The resource is looked up once here. The manager later compares this stored reference
		// against destroyed screens and hides it by this reference.
		m_ScreenRData = EScreenMap.Value[aScreen].m_Screen;
	}

	public EScreen ScreenToDisplay
	{
		get
		{
			return m_ScreenToDisplay;
		}
	}

	public RData ScreenRData
	{
		get
		{
			return m_ScreenRData;
		}
	}

	public PopupPriority Priority
	{
		get
		{
			return m_Priority;
		}
	}

	public object InitInfo
	{
		get
		{
			return m_InitInfo;
		}
	}

	public static PopupData NormalPriorityPopup(EScreen aScreen, object aInitInfo = null)
	{
		return new PopupData(aScreen, PopupPriority.NORMAL, aInitInfo);
	}

	public static PopupData HighPriorityPopup(EScreen aScreen, object aInitInfo = null)
	{
		return new PopupData(aScreen, PopupPriority.HIGH, aInitInfo);
	}

	public static PopupData CriticalPriorityPopup(EScreen aScreen, object aInitInfo = null)
	{
		return new PopupData(aScreen, PopupPriority.CRITICAL, aInitInfo);
	}

	/// <summary>
	/// Disposes the shared screen resource and nulls it, so ScreenRData must not be read after this
	/// call.
	/// </summary>
	public void Dispose()
	{
		m_InitInfo = null;
		m_ScreenRData.Dispose();
		m_ScreenRData = null;
	}
}
