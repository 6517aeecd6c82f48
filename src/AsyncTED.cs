/// <summary>
/// Result codes of the course upload (the result field of the server's JSON; absent reads as 0).
/// </summary>
public class AsyncTED
{
	public enum API_RESULT
	{
		TOO_MANY_TRACKS = 1,
	}
}
