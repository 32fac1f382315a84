using UnityEngine;

/// <summary>
/// Plain Debug.Log wrappers that add a Console Pro command line after the message.
/// </summary>
public static class ConsoleProDebug
{
	/// <summary>
	/// Clear this instance.
	/// </summary>
	public static void Clear()
	{
		
	}

    /// <summary>
    /// Logs to a Console Pro Filter.
    /// 
    ///  *NOTE*
    ///  Console Pro must be loaded in your Unity project to process this command.
    ///  
    /// </summary>
    /// <param name="inLog">The string to log to a specific Concole Pro Filter.</param>
    /// <param name="inFilterName">The name of the filter you wish to log to, without the filter command CPAPI header.</param>
    public static void LogToFilter( string inLog, string inFilterName )
    {
        // The filter name is inserted as is, so it must not contain double quotes.
        Debug.Log(inLog+"\nCPAPI:{\"cmd\":\"Filter\" \"name\":\""+inFilterName+"\"}");

    }

	/// <summary>
	/// Watch the specified inName and inValue.
	/// </summary>
	/// <param name="inName">In name.</param>
	/// <param name="inValue">In value.</param>
	public static void Watch(string inName, string inValue)
	{
		// The watch is keyed by name alone; the value appears only in the visible text.
		Debug.Log(inName + " : " + inValue+"\nCPAPI:{\"cmd\":\"Watch\" \"name\":\""+inName+"\"}");
	}
}
