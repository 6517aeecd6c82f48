/// <summary>
/// Sign-in error codes of the game server (the auth_error field of its JSON); CompanionPlugin.onError
/// reads the same numbers.
/// </summary>
public class AsyncAuthenticator
{
	public enum AUTH_ERROR
	{
		NOT_SIGNED_IN = 1,
		NOT_GT6_USER = 2,
		CHAT_RESTRICTED = 6,
		CONTENT_RESTRICTED = 8,
		ACCOUNT_BANNED = 9,
		ACCOUNT_SUSPENDED = 10,
		MAINTENANCE_UPDATE = 593,
		MAINTENANCE = 599,
	}
}
