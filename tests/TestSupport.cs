using System.Collections.Generic;
using Xunit;

// Program.Run keeps static state and changes the working directory, so no test runs in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

internal static class TestSupport
{
    public static string Root
    {
        get
        {
            string dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "src", "Program.csproj")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            return dir;
        }
    }

    public static string NewDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "program-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir + Path.DirectorySeparatorChar;
    }

    /// <summary>Runs the program as the command line would and returns its code and output.</summary>
    public static (int Code, string Output) Run(params string[] args)
    {
        int code = 0;
        string output = Console(() => code = Program.Run(args));
        return (code, output);
    }

    /// <summary>What action writes to the console.</summary>
    public static string Console(Action action)
    {
        TextWriter console = System.Console.Out;
        StringWriter output = new StringWriter();
        System.Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            System.Console.SetOut(console);
        }
        return output.ToString();
    }

    /// <summary>A manager over dir, with a key pair for each name, whose messages are collected in
    /// messages.</summary>
    public static LicenseManager Manager(string dir, List<string> messages, params string[] names)
    {
        LicenseManager manager = new LicenseManager(new ActivationOptions { provider = new CommandArgs(true) });
        manager.SetBasePath(dir);
        manager.SetCallback((isError, message) => messages.Add(message));
        foreach (string name in names)
        {
            manager.Register(name);
        }
        return manager;
    }

    /// <summary>A key store over dir.</summary>
    public static RsaKeyManager Store(string dir)
    {
        RsaKeyManager store = new RsaKeyManager();
        store.SetPrivateDirectory(dir);
        return store;
    }

    /// <summary>A licence for name that this machine passes: valid since yesterday, with one
    /// required restriction on the e-mail name.</summary>
    public static ReportInfo Licence(string name)
    {
        DateTime now = DateTime.Now.ToUniversalTime();
        ReportInfo info = new ReportInfo();
        LicenseHelper.FillSystemInfo(info, string.Empty);
        info.Code = name;
        info.Notes = "product one";
        info.Title = "edition two";
        info.DeletedUtc = now;
        info.ModifiedUtc = now.AddDays(-1);
        info.ExpiresUtc = now.AddDays(100);
        info.ArchivedUtc = now.AddDays(200);
        info.Attempts = 1;
        LicenseHelper.SetRestriction(info.Items, ResourceStrings.GetString(-194188585), true, name);
        return info;
    }

    /// <summary>Writes text encrypted for recipient and signed by sender, both registered in dir.</summary>
    public static string Seal(string dir, string sender, string recipient, string text, string fileName)
    {
        File.WriteAllText(dir + fileName, Store(dir).EncryptMessage(sender, recipient, text, true, true, out _));
        return dir + fileName;
    }
}
