/// <summary>
/// Debug property whose stored text stays readable even while debug is disabled.
/// </summary>
public class ERawDebugProperty : EDebugProperty
{
    public ERawDebugProperty(string aName, EDebugPropertyType aType, object aValue) : base(aName, aType, aValue)
	{
	}

	public string RawStringValue
	{
		get
		{
			return m_Value as string;	
		}
	}
}
