using System.Collections.Generic;
using System.Diagnostics;
using Xunit;

/// <summary>The public helper parts, called as a caller would.</summary>
public class HelperTests
{
    private static BufferedTraceListener Listen()
    {
        BufferedTraceListener buffer = new BufferedTraceListener();
        Trace.Listeners.Add(buffer);
        return buffer;
    }

    [Fact]
    public void ProcessRunnerRunsCommandsAndLogsThem()
    {
        string stubs = Path.Combine(TestSupport.Root, "stubs");
        Environment.SetEnvironmentVariable("PATH", stubs + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        BufferedTraceListener log = Listen();
        ProcessRunner runner = new ProcessRunner();
        try
        {
            Assert.Equal(3, runner.RunHidden(Path.GetTempPath(), "sh", "-c \"exit 3\""));
            Assert.Equal(4, runner.Execute("exit 4"));
            Assert.StartsWith("captured" + ResourceStrings.GetString(-194189487), runner.CaptureOutput("echo captured"));
            Assert.Equal("pair" + "\n", runner.RunAndCapture("echo", "pair", Path.GetTempPath()));
            Assert.Equal("done\n", runner.RunAndCapture("head -c 200000 /dev/zero >&2; echo", "done", Path.GetTempPath()));
            string dir = TestSupport.NewDir();
            runner.CaptureOutputWithShell("echo shell > " + dir + "shell.txt", true);
            Assert.Equal("shell\n", File.ReadAllText(dir + "shell.txt"));
            Task<string> capture = Task.Run(() => runner.CaptureOutput("sleep 1"));
            Thread.Sleep(300);
            Assert.False(runner.WriteInput("x"));
            capture.Wait();
            Assert.Contains(ResourceStrings.GetString(-194186061) + "sh", log.ReadLog(0));
        }
        finally
        {
            Trace.Listeners.Remove(log);
        }
    }

    [Fact]
    public void ProcessRunnerTalksToAStartedProcess()
    {
        string dir = TestSupport.NewDir();
        ProcessRunner runner = new ProcessRunner();

        Assert.True(runner.RunCommandLine("sh -c \"read line; sleep 0.2; echo $line > " + dir + "out.txt\""));
        Assert.False(runner.StartProcess("sh", string.Empty));
        Assert.True(runner.WriteInputLine("typed line"));
        Assert.True(runner.WaitForCompletion(10000));
        Assert.False(runner.IsProcessActive());
        Assert.False(runner.WaitForCompletion(10));
        Assert.Equal("typed line\n", File.ReadAllText(dir + "out.txt"));

        ProcessRunner other = new ProcessRunner();
        string last = null;
        List<string> otherLines = new List<string>();
        runner.SetOutputHandler((isData, line) => last = isData ? line : last);
        other.SetOutputHandler((isData, line) => otherLines.Add(line));
        Assert.True(runner.StartProcess("seq", "1 200000"));
        Assert.True(SpinWait.SpinUntil(() => last == "200000", 10000));
        Assert.Empty(otherLines);

        Assert.True(other.StartProcess("sleep", "5"));
        Stopwatch watch = Stopwatch.StartNew();
        Assert.False(other.WaitForCompletion(200));
        Assert.True(watch.ElapsedMilliseconds < 3000);
    }

    [Fact]
    public void TraceListenersReceiveTheLogEntries()
    {
        string dir = TestSupport.NewDir();
        BufferedTraceListener buffer = Listen();
        ConsoleListener console = new ConsoleListener();
        RollingFileTraceListener file = new RollingFileTraceListener(dir + "log-" + ResourceStrings.GetString(-194184706) + ".txt");
        Trace.Listeners.Add(console);
        Trace.Listeners.Add(file);
        try
        {
            string shown = TestSupport.Console(() => new LogFacade().WriteEntry("first entry", false));
            Logger.Error("second entry");
            file.Close();

            Assert.Contains("first entry", shown);
            Assert.Contains("first entry" + ResourceStrings.GetString(-194189487), buffer.ReadLog(0));
            Assert.Contains("second entry", buffer.ReadLog(0));
            Assert.Contains("second entry", File.ReadAllText(dir + "log-" + DateTime.Now.ToString(ResourceStrings.GetString(-194186503)) + ".txt"));
            new LogFacade().ClearEntries();
            Assert.Equal(string.Empty, buffer.ReadLog(0));

            RollingFileTraceListener fixedFile = new RollingFileTraceListener(dir + "fixed.txt", "fixed");
            fixedFile.WriteLine("before the hour");
            typeof(RollingFileTraceListener).GetField("lastCheckTime", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(fixedFile, DateTime.Now.AddHours(-2));
            fixedFile.WriteLine("after the hour");
            fixedFile.Close();
            Assert.Contains("after the hour", File.ReadAllText(dir + "fixed.txt"));
        }
        finally
        {
            Trace.Listeners.Remove(buffer);
            Trace.Listeners.Remove(console);
            Trace.Listeners.Remove(file);
        }
    }

    [Fact]
    public void BufferedListenerDropsTheOldestEntriesWhenFull()
    {
        BufferedTraceListener buffer = new BufferedTraceListener();
        for (int i = 0; i <= 1201; i++)
        {
            buffer.WriteLine("entry " + i + ";");
        }

        Assert.DoesNotContain("entry 0;", buffer.ReadLog(0));
        Assert.Contains("entry 1;", buffer.ReadLog(0));
    }

    [Fact]
    public void ConsoleLogMarksMessagesWithTheirLevel()
    {
        Assert.Equal(ResourceStrings.GetString(-194184904) + "plain" + Environment.NewLine, TestSupport.Console(() => ConsoleLog.WriteMessage(0, "plain")));
        Assert.Equal(ResourceStrings.GetString(-194184920) + "2" + ResourceStrings.GetString(-194184737) + "deep" + Environment.NewLine, TestSupport.Console(() => ConsoleLog.WriteMessage(2, "deep")));
    }

    [Fact]
    public void HexEncodingFormatsAndParses()
    {
        Assert.Equal("01:AB", HexEncoding.FormatHexWithSeparator(new byte[] { 1, 0xAB, 2 }, 2, ":"));
        Assert.Equal(ResourceStrings.GetString(-194191319) + "0F", HexEncoding.FormatHexUpper(new byte[] { 15 }));
        Assert.Equal(new byte[] { 0x0A, 0xBC }, HexEncoding.ParseHex("0a-Bc d"));
        Assert.Equal(2, HexEncoding.CountHexBytes("0a-Bc d"));
        Assert.Equal("6869", HexEncoding.ToHexFromText("hi"));
    }

    [Fact]
    public void HexEncodingReadsBooleansAndIntegers()
    {
        Assert.True(HexEncoding.TryParseBool(" Yes ", out bool yes) && yes);
        Assert.True(HexEncoding.TryParseBool("off", out bool off) && !off);
        Assert.False(HexEncoding.TryParseBool("maybe", out _));
        Assert.False(HexEncoding.TryParseBool("es", out _));

        int value = 0, end = 0;
        Assert.True(HexEncoding.TryParseIntCore("0x1F", ref value, ref end));
        Assert.Equal(31, value);
        HexEncoding.TryParseIntCore("--5", ref value, ref end);
        Assert.Equal(5, value);
        HexEncoding.TryParseIntCore("0b102", ref value, ref end);
        Assert.Equal((2, 4), (value, end));
        Assert.Equal(-12, HexEncoding.ParseInt("-12ab"));
        Assert.False(HexEncoding.TryParseInt("  ", out _));
    }

    [Fact]
    public void EndianConverterSwapsBytesAndBits()
    {
        Assert.Equal(0x3412, EndianConverter.SwapUInt16(0x1234));
        Assert.Equal(258, EndianConverter.ToInt32BigEndian(new byte[] { 0, 0, 1, 2 }));
        Assert.Equal(new byte[] { 0xFF, 0xFE }, EndianConverter.GetBigEndianInt16Bytes(-2));
        Assert.Equal(0x80, EndianConverter.ReverseBits(1));
        Assert.Equal(0x8000, EndianConverter.ReverseBitsUInt16(1));
    }

    [Fact]
    public void FileHelperFindsTheProgramAndCopiesFiles()
    {
        string dir = TestSupport.NewDir();
        byte[] data = new byte[25000];
        new Random(1).NextBytes(data);
        FileHelper.WriteFileBytes(data, dir + "data.bin");

        Assert.Equal(Path.GetDirectoryName(typeof(Program).Assembly.Location), FileHelper.GetAssemblyDirectory());
        Assert.True(FileHelper.CopyFile(dir + "data.bin", dir + "copy.bin"));
        Assert.Equal(data, FileHelper.ReadFileBytes(dir + "copy.bin"));
        Assert.False(FileHelper.CopyFile(dir + "missing.bin", dir + "other.bin"));
        FileHelper.WriteFileText("text é", dir + "text.txt", System.Text.Encoding.UTF8);
        Assert.Equal("text é", FileHelper.ReadFileText(dir + "text.txt", System.Text.Encoding.UTF8));
    }

    [Fact]
    public void PrintNodesListsEveryToken()
    {
        JsonPathParser parser = new JsonPathParser();
        parser.Parse("{\"a\": [1, \"b\"]}");

        string[] lines = TestSupport.Console(parser.PrintNodes).Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);

        Assert.Equal(6, lines.Length);
        Assert.Contains(parser.GetKindText((int)JsonPathParser.NodeKind.Array), lines[3]);
        Assert.EndsWith("b", lines[5]);
    }
}
