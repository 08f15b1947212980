using System;

public class Utils
{
	/// <summary>
	/// Seconds since 1970-01-01 UTC.
	/// </summary>
	public static int ConvertDateTimeInt(){
		return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	}
}
