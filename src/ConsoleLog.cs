using System;
using System.Text;

public static class ConsoleLog
{
    private static bool dtLastCheck = false;
    private static int emuIdent = 0;
    private static string cbArg = string.Empty;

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

    public static void Configure(int ident, object emufn)
    {
        if (!dtLastCheck)
        {
            dtLastCheck = true;
            emuIdent = ident;
            cbArg = (string)emufn;
        }
    }

    public static bool IsConfigured()
    {
        return dtLastCheck;
    }

    public static int GetLevel()
    {
        return emuIdent;
    }

    public static string GetCategory()
    {
        return cbArg;
    }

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
