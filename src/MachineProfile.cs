/// <summary>
/// Machine profile names
/// </summary>
public static class MachineProfile
{
	/// <summary>
	/// Known names
	/// </summary>
	private static string[] _names = new string[]
	{
		ResourceStrings.GetString(-194190045),
		ResourceStrings.GetString(-194189857),
		ResourceStrings.GetString(-194189835),
		ResourceStrings.GetString(-194189933),
		ResourceStrings.GetString(-194189938),
		ResourceStrings.GetString(-194189909),
		ResourceStrings.GetString(-194190266),
		ResourceStrings.GetString(-194190215),
		ResourceStrings.GetString(-194190320),
		ResourceStrings.GetString(-194190321),
		ResourceStrings.GetString(-194190301)
	};
}
