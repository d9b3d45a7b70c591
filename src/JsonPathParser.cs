/*
 * Turns a JSON string into a flat list of JsonNode records and answers dotted path lookups by
 * walking that list in order. Each record holds the start and end offsets of its text, its Kind,
 * the index of its enclosing container and the count of objects around it. Parse and ParseCounted
 * reset the cursor and call parse, which opens and closes containers itself and hands strings to
 * parseString and bare values to parsePrimitive. All of these share the ParserState cursor, the
 * key/value toggle and the object depth counter. Query and its wrappers read the stored tokens and
 * jsonString, so they answer only for the most recent parse. AppendField, AppendIndexed and
 * MapKeyword are static text builders that use none of this state.
 */
using System;
using System.Collections.Generic;

public sealed partial class JsonPathParser
{
    /// <summary>
    /// One token. Start and End are offsets into the parsed string, with End exclusive and both -1
    /// while unset. Parent is a list index, or -1 at top level. Depth is the number of objects open
    /// when the token was allocated; arrays are not counted.
    /// </summary>
    public sealed class JsonNode {
        public NodeKind Kind;
        public int Start;
        public int End;
        public int ChildCount;
        public int Parent;
        public int Depth;
        public int Marker;
    }

    /// <summary>
    /// One dotted path part: Name is compared with key text, and Index is the wanted zero-based
    /// position among the objects of the named array, or -1 when no position was given.
    /// </summary>
    public struct PathSegment
    {
        public string Name;
        public int Index;
    }
    public sealed class ParserState
    {
        /* Position index in JSON data string - used during parsing */
        public int Position;
        /* Total number of tokens found during parsing */
        public int NodesCreated;
        /* index of the previous non-primitive token */
        public int LastParent;
        public ParserState()
        {
        }
    }

    /* List of tokens. Each token stores the start/stop indexes and relation to other tokens */
    List<JsonNode> tokens_list = new List<JsonNode>();
    /* Scratch tokens used while only counting */
    JsonNode[] tokens_array = new JsonNode[20];
    /* JSON data */
    private string jsonString;
    /* Total number of brackets. If this goes below 0, there was an error */
    private int iBrackets;
    /// <summary>
    /// Net count of '[' over ']'; a ']' that takes it to -1 makes parse return JSON_ERROR_PART.
    /// </summary>
    private int iSquareBrackets;
    /* Set while tokens are only counted, not stored */
    private int countOnly;
    private ParserState state = new ParserState();
    /// <summary>
    /// Decides whether fillToken turns the next String into a Member.
    /// </summary>
    bool expectKey = true;
    /// <summary>
    /// Number of objects currently open; allocateToken copies it into Depth, and '[' leaves it
    /// unchanged.
    /// </summary>
    int iLevelsDeep;


    public JsonPathParser()
    {
        // Reset fills the scratch array before any counting pass uses it.
        Reset();
    }
    ~JsonPathParser()
    {
    }

    /// <summary>
    /// Takes the kind as an int and maps each named kind to its own resource string; any other
    /// value gets the default string, which PrintNodes then shows.
    /// </summary>
    public string GetKindText(int kind)
    {
        switch(kind)
        {
            case (int)NodeKind.TypeNull:
                return ResourceStrings.GetString(-194183827);
            case (int)NodeKind.Object:
                return ResourceStrings.GetString(-194183907);
            case (int)NodeKind.Array:
                return ResourceStrings.GetString(-194183928);
            case (int)NodeKind.String:
                return ResourceStrings.GetString(-194183884);
            case (int)NodeKind.Member:
                return ResourceStrings.GetString(-194183897);
            default:
                return ResourceStrings.GetString(-194183891);
        }
    }

    /// <summary>
    /// Clears the cursor and counters and makes new scratch nodes but keeps tokens_list, so
    /// NodeCount still reports the old list while TokenCount drops to 0 and GetNode returns null.
    /// </summary>
    public void Reset()
    {
        state.Position = 0;
        state.NodesCreated = 0;
        // -1 means no container is open, so new tokens get no parent.
        state.LastParent = -1;
        iBrackets = 0;
        iSquareBrackets = 0;
        countOnly = 0;
        iLevelsDeep = 0;

        // Fresh scratch nodes for the counting pass; allocateToken only hands out the first one.
        for (int i = 0; i < tokens_array.Length; i++)
        {
            tokens_array[i] = new JsonNode();
        }
    }

    /*
     * This function will create a token used to identify a key/value pair in the JSON string
     * While only counting, a scratch token is reused instead of adding one to the list
     */
    JsonNode allocateToken()
    {
        JsonNode token = null;
        // Storing pass: each token is appended, so its list index equals NodesCreated before the
        // increment below, which parse relies on when it sets LastParent to NodesCreated - 1.
        if (countOnly == 0)
        {
            token = new JsonNode();
            token.Depth = iLevelsDeep;
            tokens_list.Add(token);
        }
        else
        {
            // Counting pass: the same scratch node is overwritten every time, so only NodesCreated
            // grows.
            token = tokens_array[0];
        }
        state.NodesCreated++;
        // Start set with End still -1 is how parse recognises an open container.
        token.End = -1;
        token.Start = -1;
        token.ChildCount = 0;
        token.Parent = -1;
        return token;
    }

    /*
     * This token will store the starting/ending indexes for the key-value pairs
     * A string read where a key is expected is marked as a member
     */
    void fillToken(ref JsonNode token, NodeKind type, int start, int end)
    {
        token.Kind = type;
        token.Start = start;
        token.End = end;
        token.ChildCount = 0;
        // expectKey flips on each filled token outside an array, so inside an object strings
        // alternate between key (Member) and value. Braces and ']' reset it to true, which makes
        // the first string after '{', '}' or ']' a key.
        if (countOnly == 0 && state.LastParent >= 0 && tokens_list[state.LastParent].Kind == NodeKind.Array)
        {
            // Strings directly inside an array stay String and do not toggle expectKey; this check
            // is skipped while counting because no list exists then.
            return;
        }
        // Example: in {"a":"x"}, "a" arrives with expectKey true and becomes Member, then "x"
        // arrives with it false and stays String.
        if (token.Kind == NodeKind.String && expectKey)
        {
            token.Kind = NodeKind.Member;
        }
        if (expectKey)
        {
            expectKey = false;
            return;
        }
        expectKey = true;
    }

    ParseResult parsePrimitive()
    {
        JsonNode token = null;
        int start = 0;
        char ch = '\0';
        bool exitLoop = false;
        start = state.Position;

        // Scans until whitespace, ',', ']' or '}', or a '\0'; ':' and any other printable
        // character become part of the token.
        while (state.Position < jsonString.Length && jsonString[state.Position] != '\0' && !exitLoop)
        {
            ch = jsonString[state.Position];

            switch (ch)
            {
                case '\t':
                case '\n':
                case '\r':
                case ' ':
                case ',':
                case ']':
                case '}':
                    exitLoop = true;
                    break;
            }
            // If this is an invalid character
            if ((ch < 32 || ch >= 127) && exitLoop == false)
            {
                // Every error path here puts Position back on the token's first character.
                state.Position = start;
                return ParseResult.JSON_ERROR_INVAL;
            }
            // This also runs for the delimiter, so after the loop Position is one past it.
            state.Position++;
        }

        // Reaching the end of the string without a delimiter, as with a bare top-level true, gives
        // JSON_ERROR_PART.
        if (exitLoop == false)
        {
            state.Position = start;
            return ParseResult.JSON_ERROR_PART;
        }

        token = allocateToken();
        if (token == null)
        {
            state.Position = start;
            return ParseResult.JSON_ERROR_NOMEM;
        }
        /* Primitive token */
        // Back one position to grab valid character
        state.Position--;
        // Numbers, true, false and null all get Kind TypeNull. Example: in {"n":12} the digits sit
        // at 5 and 6 and '}' at 7; Position is 8 after the loop and 7 here, so End 7 is exclusive
        // and the text is 12.
        fillToken(ref token, NodeKind.TypeNull, start, state.Position);
        token.Parent = state.LastParent;
        // Back down once more so the delimiter is handled by the caller
        state.Position--;
        // parse's Position++ then lands on the delimiter, so a following '}' or ']' still closes
        // its container.
        return ParseResult.JSON_SUCCESS;
    }

    ParseResult parseString()
    {
        JsonNode token = null;
        char ch = '\0';
        // start is the opening quote's index.
        int start = state.Position;
        state.Position++;

        while (state.Position < jsonString.Length && jsonString[state.Position] != '\0')
        {
            ch = jsonString[state.Position];
            if (ch == '"')
            {
                token = allocateToken();
                if (token == null)
                {
                    state.Position = start;
                    return ParseResult.JSON_ERROR_NOMEM;
                }
                // Start skips the opening quote and End is the closing quote's index, so the token
                // text excludes both quotes.
                fillToken(ref token, NodeKind.String, start + 1, state.Position);
                token.Parent = state.LastParent;
                // Position stays on the closing quote; parse's Position++ steps past it.
                return ParseResult.JSON_SUCCESS;
            }
            if (ch == '\\')
            {
                state.Position++;
                // A backslash as the last character leaves the loop and gives JSON_ERROR_PART.
                if (state.Position >= jsonString.Length)
                {
                    break;
                }
                switch (jsonString[state.Position])
                {
                    case '"':
                    case '/':
                    case '\\':
                    case 'b':
                    case 'f':
                    case 'n':
                    case 'r':
                    case 't':
                    case 'u':
                        break;
                    default:
                        state.Position = start;
                        return ParseResult.JSON_ERROR_INVAL;
                }
            }
            state.Position++;
        }
        // No closing quote before the end: Position goes back to the opening quote.
        state.Position = start;
        return ParseResult.JSON_ERROR_PART;
    }

    /// <summary>
    /// After ParseCounted this is 0, because its pass replaced the list with an empty one.
    /// </summary>
    public int NodeCount()
    {
        return tokens_list.Count;
    }

    /// <summary>
    /// Equals NodeCount after Parse, is 0 after ParseCounted or Reset, and bounds GetNode.
    /// </summary>
    public int TokenCount()
    {
        return state.NodesCreated;
    }

    public JsonNode[] GetNodes()
    {
        // A new array holding the same node objects, so changes made to a node show up in the
        // parser.
        return tokens_list.ToArray();
    }

    public ParseResult ParseCounted(string js, out int count)
    {
        count = 0;
        Reset();
        // countOnly makes allocateToken reuse the scratch node and makes fillToken skip the list.
        countOnly = 1;
        ParseResult result = parse(1, js);
        countOnly = 0;
        // The post-increment returns the count before the bump; the Reset below zeroes
        // NodesCreated anyway.
        count = state.NodesCreated++;
        // Afterwards no tokens are held, since parse already replaced tokens_list and TokenCount
        // is 0, so Parse must run before any query.
        Reset();
        return result;
    }

    public ParseResult Parse(string js)
    {
        // parse carries on from state.Position and LastParent, so they must be cleared first.
        Reset();
        return parse(0, js);
    }

    /*
     * This function will read through the JSON string and assign start, stop indexes
     * for each key/value pair for the JSON object.
     *
     * Parameters
     *      pass - 0 stores the tokens, 1 only counts them
     *      js - the JSON string that needs parsing
     */
    ParseResult parse(int pass, string js)
    {
        ParseResult result;
        JsonNode token = null;
        iLevelsDeep = 0;
        expectKey = true;
        jsonString = js;
        // A new list is made on every parse, so tokens from an earlier call are dropped; the
        // callers reset the cursor first.
        tokens_list = new List<JsonNode>();

        // One character per pass. parseString and parsePrimitive leave Position on the last
        // character they consumed, and the Position++ at the end of the loop moves past it.
        while (state.Position < js.Length)
        {
            char ch = jsonString[state.Position];
            NodeKind kind;

            switch (ch)
            {
                case '{':
                case '[':
                    if (ch == '{')
                    {
                        // Only '{' counts here and raises iLevelsDeep, so Depth grows with objects
                        // but not with arrays.
                        iBrackets++;
                    }
                    // Allocated before iLevelsDeep++ below, so an object's Depth is that of its
                    // container and its members get one more: the root object has Depth 0 and its
                    // keys Depth 1.
                    token = allocateToken();
                    if (token == null)
                    {
                        return ParseResult.JSON_ERROR_NOMEM;
                    }
                    if (ch == '[')
                    {
                        iSquareBrackets++;
                    }
                    if (state.LastParent != -1)
                    {
                        if (pass == 0)
                        {
                            // A nested container counts as one child of the enclosing container.
                            tokens_list[state.LastParent].ChildCount++;
                        }
                        token.Parent = state.LastParent;
                    }
                    token.Kind = ch == '{' ? NodeKind.Object : NodeKind.Array;
                    if (ch == '{')
                    {
                        iLevelsDeep++;
                        expectKey = true;
                    }
                    token.Start = state.Position;
                    // This token was appended last, so its index is NodesCreated - 1, and it
                    // becomes the parent of what follows; in the counting pass the value is never
                    // used to index the list.
                    state.LastParent = state.NodesCreated - 1;
                    break;

                case '}':
                case ']':
                    if (ch == '}')
                    {
                        iBrackets--;
                        // More '}' than '{' so far, as in {}}.
                        if (iBrackets == -1)
                        {
                            return ParseResult.JSON_ERROR_PART;
                        }
                    }
                    kind = ch == '}' ? NodeKind.Object : NodeKind.Array;
                    // A closer before any token, as in a string starting with ']', is invalid.
                    if (state.NodesCreated < 1)
                    {
                        return ParseResult.JSON_ERROR_INVAL;
                    }
                    if (ch == ']')
                    {
                        iSquareBrackets--;
                        if (iSquareBrackets == -1)
                        {
                            return ParseResult.JSON_ERROR_PART;
                        }
                    }
                    if (pass == 0)
                    {
                        // Find the innermost container that is still open and close it
                        token = tokens_list[state.NodesCreated - 1];
                        // Walks from the newest token up through parents, passing closed strings
                        // and primitives by following their Parent. Example: in {"a":[1]} the ']'
                        // starts at the primitive 1, whose Parent is the still-open array, so the
                        // array gets its End.
                        while (true)
                        {
                            if (token.Start != -1 && token.End == -1)
                            {
                                // A closer of the other kind, as in {[}], where '}' meets the open
                                // array first, gives JSON_ERROR_INVAL.
                                if (token.Kind != kind)
                                {
                                    return ParseResult.JSON_ERROR_INVAL;
                                }
                                // End is exclusive, so the container's text runs from its opening
                                // bracket through the closer.
                                token.End = state.Position + 1;
                                // The enclosing container becomes the open one again.
                                state.LastParent = token.Parent;
                                break;
                            }
                            if (token.Parent == -1)
                            {
                                // A chain that reaches a top-level token without finding an open
                                // container closes nothing.
                                break;
                            }
                            token = tokens_list[token.Parent];
                        }
                    }
                    else
                    {
                        // The counting pass has no list to search, so it relies only on the
                        // bracket counters.
                        token = null;
                    }
                    if (ch == '}' && iLevelsDeep > 0)
                    {
                        iLevelsDeep--;
                        expectKey = true;
                    }
                    if (ch == ']')
                    {
                        expectKey = true;
                    }
                    break;

                case '"':
                    result = parseString();
                    // Error results compare below JSON_SUCCESS, so any failure is passed straight
                    // out.
                    if (result < ParseResult.JSON_SUCCESS)
                    {
                        return result;
                    }
                    if (state.LastParent != -1 && pass == 0)
                    {
                        // Keys and values both count, so {"a":1} gives its object a ChildCount of
                        // 2.
                        tokens_list[state.LastParent].ChildCount++;
                    }
                    break;

                case '-':
                case '0':
                case '1':
                case '2':
                case '3':
                case '4':
                case '5':
                case '6':
                case '7':
                case '8':
                case '9':
                case 'f':
                case 'n':
                case 't':
                    result = parsePrimitive();
                    if (result < ParseResult.JSON_SUCCESS)
                    {
                        return result;
                    }
                    if (state.LastParent != -1 && pass == 0)
                    {
                        tokens_list[state.LastParent].ChildCount++;
                    }
                    break;

                case '\t':
                case '\n':
                case '\r':
                case ' ':
                case ',':
                // Separators carry no meaning here; whether a string is a key is decided by
                // expectKey, not by ':' or ','.
                case ':':
                    break;

                default:
                    // Any other character outside a string, such as '+' or a letter other than f,
                    // n or t, stops the parse with JSON_ERROR_INVAL.
                    return ParseResult.JSON_ERROR_INVAL;
            }
            state.Position++;
        }

        if (pass == 0)
        {
            // Any container left open means the data was cut short
            for (int i = state.NodesCreated - 1; i >= 0; i--)
            {
                // Example: {"a":1 ends with the object's End still -1.
                if (tokens_list[i].Start != -1 && tokens_list[i].End == -1)
                {
                    return ParseResult.JSON_ERROR_PART;
                }
            }
        }
        // In the counting pass unclosed containers still reach here, since that pass only checks
        // bracket counters for going below zero.
        return ParseResult.JSON_SUCCESS;
    }

    public JsonNode GetNode(int index) {
        // Bounded by NodesCreated rather than by the list, so after Reset or ParseCounted every
        // index gives null.
        if (index < TokenCount()) {
            return tokens_list[index];
        }
        return null;
    }

    public ParseResult GetNodeText(int index, out string returnvalue)
    {
        returnvalue = string.Empty;
        JsonNode token = GetNode(index);
        if (token == null) {
            return ParseResult.JSON_ERROR_NOTOKEN;
        }
        // Uses the stored offsets against the last parsed string: quotes are left out for strings,
        // and brackets are kept for containers.
        returnvalue = jsonString.Substring(token.Start, token.End - token.Start);
        return ParseResult.JSON_SUCCESS;
    }

    private List<PathSegment> ProcessPath(string strPath)
    {
        // Example: "a.b" gives the segments a and b, each with Index -1.
        string[] str = strPath.Split(new char[] { '.' });
        int strStart = 0;
        int strEnd = 0;
        List<PathSegment> ppList = new List<PathSegment>();
        PathSegment ppStruct;

        foreach (string item in str)
        {
            ppStruct = new PathSegment();
            ppStruct.Index = -1;
            strStart = item.IndexOf(ResourceStrings.GetString(-194188851));
            // The name must come before the first marker; a marker at position 0, or none at all,
            // leaves the whole item as Name with Index -1.
            if (strStart > 0)
            {
                strEnd = item.IndexOf(ResourceStrings.GetString(-194188811));
                // The text between the two markers becomes Index; if it is not an integer,
                // TryParse leaves Index at 0.
                int.TryParse(item.Substring(strStart + 1, strEnd - strStart - 1), out ppStruct.Index);
                ppStruct.Name = item.Substring(0, strStart);
            }
            else
            {
                ppStruct.Name = item;
            }
            ppList.Add(ppStruct);

        }
        return ppList; 
    }

    public bool Exists(string strPath)
    {
        JsonNode token;
        bool found = false;
        // Collect mode is used only to avoid reading a value; the answer is bFoundMatch, which is
        // set at the first path match.
        Query(strPath, out token, false, true, out found);
        return found;
    }

    public List<string> SelectValues(string strPath)
    {
        JsonNode token;
        bool found = false;
        // Example: for {"a":{"x":1,"y":2}}, SelectValues("a") returns x and y; a path that is not
        // found gives an empty list.
        return Query(strPath, out token, true, false, out found);
    }

    public int CountMatches(string strPath)
    {
        // Counts the member names under the first match, not the number of matches.
        return SelectValues(strPath).Count;
    }

    public string SelectFirst(string strPath)
    {
        JsonNode token;
        bool found = false;
        // Query adds an empty string when nothing matched, so [0] is the matched text or empty;
        // exceptions from Query still reach the caller.
        return Query(strPath, out token,
                          false, false, out found)[0];
    }

    public string SelectFirstOrEmpty(string strPath)
    {
        string retVal = string.Empty;
        try
        {
            // Any exception from the lookup leaves the empty string in place.
            retVal = SelectFirst(strPath);
            if (retVal == null)
            {
                retVal = string.Empty;
            }
        }
        catch (Exception)
        {

        }
        
        return retVal;
    }

    public int SelectIntOrDefault(string strPath, int iDefault)
    {
        JsonNode token;
        bool found = false;
        string strVal = string.Empty;
        int retVal = 0;
        try
        {
            strVal = Query(strPath, out token,
                              false, false, out found)[0];
        }
        catch (Exception) { }
        // Example: " 42 " trims to 42, while an empty result, "4.2" or a number beyond int range
        // gives iDefault.
        if (string.IsNullOrEmpty(strVal))
        {
            return iDefault;
        }
        if (!int.TryParse(strVal.Trim(), out retVal))
        {
            return iDefault;
        }
        return retVal;
    }

    /* 
     * This function will loop through the tokens, looking for matches for the given JSON path string
     * Return value: list of strings - the value found for strPath, or the member names
     * below the first match when searching all tokens
     *   
     * Parameters
     * strPath - the dotted path we're searching for, array positions given as name[x]
     * token - the token that holds the value of the match
     * searchAllTokens - true = collects the member names below the first match
     * addValuesToArray - true = returns the collected list without reading a value
     * bFoundMatch - true when the path was found
     */
    public List<string> Query(string strPath, out JsonNode token, 
        bool searchAllTokens, bool addValuesToArray, out bool bFoundMatch)
    {
        int i = 0;
        int tokenCount = tokens_list.Count;
        int pathCount = 0;
        string strToken = string.Empty;
        JsonNode current = null;
        List<string> returnStringsList = new List<string>();
        List<string> charList = new List<string>();
        bool pathFoundMatch = false;
        bool done = false;
        List<PathSegment> ppList = null;
        // arrayIndexes[level] counts the objects seen so far in the array named at that level,
        // starting at -1 so the first object is 0; charList[level] holds the last key or array
        // name seen at that level. Both have 30 slots.
        int[] arrayIndexes = new int[30];
        // -2 means no token has been seen yet; the first token sets lastLevel to its own level.
        int lastLevel = -2;
        bFoundMatch = false;
        int firstMatchDepth = -1;
        // In collect mode, the index of the token right after the first match; keys whose Parent
        // equals it are collected.
        int valuesParent = -1;
        // Set when the last segment has an Index and the match is an object; the text of that
        // object is then returned.
        int matchIndex = -1;

        ppList = ProcessPath(strPath);
        pathCount = ppList.Count;
        for (int j = 0; j < 30; j++)
        {
            charList.Add(string.Empty);
            arrayIndexes[j] = -1;
        }
        token = null;

        // Stops once a value token is taken, once done is set, or after the last token.
        while (i < tokenCount && !done && token == null)
        {
            current = GetNode(i);
            GetNodeText(i, out strToken);
            if (pathFoundMatch)
            {
                // The token following the matched member holds its value
                token = current;
                done = true;
            }
            if (!pathFoundMatch)
            {
                // Depth counts objects, so a member directly in the root object has level 0. A
                // token at Depth 0 gives level -1 and has no name, so it sets none below.
                int level = current.Depth - 1;
                if (lastLevel == -2)
                {
                    lastLevel = level;
                }
                // Entering a nested array restarts the counts for its level and the next one.
                if (current.Kind == NodeKind.Array && current.Depth > 0)
                {
                    arrayIndexes[level] = -1;
                    arrayIndexes[level + 1] = -1;
                }
                bool nameSet = false;
                // A key at a shallower level than the previous token means an object has closed,
                // so the counts at that level and the next restart.
                if (current.Kind == NodeKind.Member && level < lastLevel)
                {
                    arrayIndexes[level] = -1;
                    arrayIndexes[level + 1] = -1;
                }
                if (current.Kind == NodeKind.Member && valuesParent >= 0 && current.Parent == valuesParent)
                {
                    returnStringsList.Add(strToken);
                }
                // An element directly inside an array takes the array's name from the token just
                // before the array, normally its key. Example: in {"items":[{"id":1},{"id":2}]}
                // the array is token 2, so both objects take the text of token 1, items, and move
                // arrayIndexes[0] to 0 and then to 1.
                if (level >= 0 && current.Parent >= 0 && tokens_list[current.Parent].Kind == NodeKind.Array)
                {
                    // Objects inside an array are counted so that name[x] can be matched
                    if (current.Kind == NodeKind.Object)
                    {
                        arrayIndexes[level]++;
                        arrayIndexes[level + 1] = -1;
                    }
                    GetNodeText(current.Parent - 1, out strToken);
                    charList[level] = strToken;
                    nameSet = true;
                }
                else if (level >= 0 && current.Kind == NodeKind.Member)
                {
                    charList[level] = strToken;
                    nameSet = true;
                }
                // Tokens are compared only at the path's depth and only once they have set a name;
                // every level must equal its segment's Name, with positions checked only where a
                // segment has an Index. With segments items (Index 1) and id, the second id above
                // matches because arrayIndexes[0] is 1.
                if (current.Depth == pathCount && nameSet)
                {
                    bool isMatch = true;
                    for (int p = 0; p < current.Depth && isMatch != false; p++)
                    {
                        if (charList[p] != ppList[p].Name ||
                            ppList[p].Index >= 0 && arrayIndexes[p] != ppList[p].Index)
                        {
                            isMatch = false;
                        }
                    }
                    if (isMatch)
                    {
                        // Collect mode: the first match is not taken as the value; scanning goes
                        // on with valuesParent set to the following token.
                        if (searchAllTokens && firstMatchDepth < 0)
                        {
                            firstMatchDepth = current.Depth + 1;
                            valuesParent = i + 1;
                            isMatch = false;
                        }
                        bFoundMatch = true;
                    }
                    // Once true, the next loop pass takes the following token as the value without
                    // advancing i, so i then indexes that value.
                    pathFoundMatch = isMatch;
                    // When the last segment has an Index, the matched array element object itself
                    // is the result.
                    if (ppList[ppList.Count - 1].Index >= 0)
                    {
                        if (isMatch && current.Kind == NodeKind.Object)
                        {
                            token = current;
                            matchIndex = i;
                            done = true;
                        }
                    }
                }
                lastLevel = level;
                i++;
            }
        }

        if (addValuesToArray || searchAllTokens)
        {
            // Exists and SelectValues end here: Exists reads bFoundMatch, and SelectValues reads
            // the collected names.
            return returnStringsList;
        }

        string strValue = string.Empty;
        if (matchIndex >= 0)
        {
            GetNodeText(matchIndex, out strValue);
            returnStringsList.Add(strValue);
        }
        else if (pathFoundMatch)
        {
            token = current;
            // Example: for {"a":{"b":5}} and path a.b, key b at token 3 matches and the text of
            // token 4, 5, is returned. If the match was the last token, i is past the end and the
            // text stays empty.
            GetNodeText(i, out strValue);
            returnStringsList.Add(strValue);
        }
        if (returnStringsList.Count == 0)
        {
            returnStringsList.Add(string.Empty);
        }
        return returnStringsList;
    }

    public static string MapKeyword(string keyword)
    {
        // Returns one of two fixed resource strings when the keyword equals its paired resource
        // key; otherwise, and for null, it returns an empty string.
        if (keyword != null)
        {
            if (keyword == ResourceStrings.GetString(-194183713))
            {
                return ResourceStrings.GetString(-194191176);
            }
            if (keyword == ResourceStrings.GetString(-194187810))
            {
                return ResourceStrings.GetString(-194189487);
            }
        }
        return string.Empty;
    }

    public static void AppendField(bool addSeparator, ref string text, string name, string value, string keyword)
    {
        // For this keyword an empty or null value adds nothing at all, not even the separator.
        if (keyword != null && keyword == ResourceStrings.GetString(-194183737) && string.IsNullOrEmpty(value))
        {
            return;
        }
        if (addSeparator)
        {
            text = text + ResourceStrings.GetString(-194188948);
        }
        text = text + MapKeyword(keyword);
        text = text + ResourceStrings.GetString(-194189029) + name + ResourceStrings.GetString(-194183729);
        if (value == null)
        {
            // A null value is written as a fixed resource string and is never wrapped.
            text = text + ResourceStrings.GetString(-194183175);
            return;
        }
        // Values that lack the marker string are enclosed between two copies of the same resource
        // string; values that contain it are appended as they are.
        if (value.IndexOf(ResourceStrings.GetString(-194183691)) < 0)
        {
            text = text + ResourceStrings.GetString(-194190934) + value + ResourceStrings.GetString(-194190934);
            return;
        }
        text = text + value;
    }

    public static void AppendIndexed(bool addSeparator, ref string text, string name, int value, string keyword)
    {
        if (addSeparator)
        {
            text = text + ResourceStrings.GetString(-194188948);
            // Unlike AppendField, the keyword text is added only together with a separator, and
            // the integer value is never wrapped.
            if (keyword != null)
            {
                if (keyword == ResourceStrings.GetString(-194183713))
                {
                    text = text + ResourceStrings.GetString(-194191176);
                }
                if (keyword == ResourceStrings.GetString(-194187810))
                {
                    text = text + ResourceStrings.GetString(-194189487);
                }
            }
        }
        text = text + ResourceStrings.GetString(-194189029) + name + ResourceStrings.GetString(-194183729) + value.ToString();
    }

    public void PrintNodes()
    {
        int i;
        JsonNode token = null;
        string str = string.Empty;
        Console.WriteLine(ResourceStrings.GetString(-194183683));
        // One line per token up to TokenCount, so nothing is printed after Reset or ParseCounted.
        for (i = 0; i < TokenCount(); i++) {
            token = GetNode(i);
            GetNodeText(i, out str);

            // Fields in order: index, kind text, Start, End, Parent, Depth and token text, with
            // each number formatted through the same resource format string.
            string s = ResourceStrings.GetString(-194183754) +
                i.ToString(ResourceStrings.GetString(-194183747)) +
                ResourceStrings.GetString(-194183765) +
                string.Format(ResourceStrings.GetString(-194184111), GetKindText((int)token.Kind)) +
                ResourceStrings.GetString(-194190956) +
                token.Start.ToString(ResourceStrings.GetString(-194183747)) +
                ResourceStrings.GetString(-194184125) +
                token.End.ToString(ResourceStrings.GetString(-194183747)) +
                ResourceStrings.GetString(-194184118) +
                token.Parent.ToString(ResourceStrings.GetString(-194183747)) +
                ResourceStrings.GetString(-194184125) +
                token.Depth.ToString(ResourceStrings.GetString(-194183747)) +
                ResourceStrings.GetString(-194184125) +
                str;
            Console.WriteLine(s);
        }
    }
}
