/// <summary>
/// Holds the shared settings object
/// </summary>
public static class DefaultBuilder
{
	/// <summary>
	/// Shared instance
	/// </summary>
	public static CommandArgs Instance;
}
