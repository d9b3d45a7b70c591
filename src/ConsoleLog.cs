/*
 * Wraps console output and keeps a level and category that only the first Configure call sets;
 * WriteMessage puts a different fixed prefix before the message for a zero ident and a nonzero
 * ident.
 */
using System;
using System.Text;

public static class ConsoleLog
{
    private static bool configured = false;
    private static int level = 0;
    private static string category = string.Empty;

    public static void Write(string Message)
    {
        Console.Write(Message);
    }

    public static void WriteBlankLine()
    {
        Console.WriteLine();
    }

    public static void WriteLine(string Message)
    {
        Console.WriteLine(Message);
    }

    /// <summary>
    /// Later calls are ignored. The category argument is cast to string, so it must be a string or
    /// null.
    /// </summary>
    public static void Configure(int newLevel, object newCategory)
    {
        if (!configured)
        {
            configured = true;
            level = newLevel;
            category = (string)newCategory;
        }
    }

    public static bool IsConfigured()
    {
        return configured;
    }

    public static int GetLevel()
    {
        return level;
    }

    public static string GetCategory()
    {
        return category;
    }

    /// <summary>
    /// For ident 0 one fixed prefix comes before the message; otherwise the ident number sits
    /// between two other fixed strings.
    /// </summary>
    public static void WriteMessage(int ident, string message)
    {
        if (ident == 0)
        {
            WriteLine(ResourceStrings.GetString(-194184904) + message);
            return;
        }
        WriteLine(ResourceStrings.GetString(-194184920) + ident.ToString() + ResourceStrings.GetString(-194184737) + message);
    }
}
