/// <summary>
/// Request verbs
/// </summary>
public enum HttpVerb
{
	Post
}
