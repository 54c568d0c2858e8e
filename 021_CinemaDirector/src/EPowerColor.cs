	/// <summary>
	/// Power colors: NONE is 0, then RED through YELLOW are 1 to 5.
	/// </summary>
	public enum EPowerColor
	{
		NONE = 0,		
		RED = 1,			
		
		GREEN,			
		
		BLUE,				
		
		WHITE, 				
		
		YELLOW,	
	}
