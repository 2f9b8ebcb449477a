/// <summary>
/// Both log methods have empty bodies, so every call discards its message.
/// </summary>
public static class MyDebug
{ 
	
	public static void LogI (object message)
	{
	}
	
	public static void LogE(object message)
	{
	}
}
