public sealed partial class JsonPathParser
{
    /// <summary>
    /// Kind of a token; a String read where a key is expected becomes a Member.
    /// </summary>
    public enum NodeKind
    {
        TypeNull,
        Object,
        Array,
        String,
        Member
    }

    /// <summary>
    /// Parse outcome; every error is below JSON_SUCCESS.
    /// </summary>
    public enum ParseResult
    {
        JSON_ERROR_NOTOKEN = -4,
        JSON_ERROR_PART = -3,
        JSON_ERROR_INVAL = -2,
        JSON_ERROR_NOMEM = -1,
        JSON_SUCCESS = 0,
        Success = JSON_SUCCESS
    }
}
