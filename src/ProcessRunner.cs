/*
 * Starts external programs in three ways: blocking runs that return output or an exit code, a
 * capture run that collects lines into a buffer through events, and one long-lived process whose
 * standard input can be written and whose output lines go to a handler. The capture and long-lived
 * paths share flags with their event handlers: isCapturing and isRunning are set at start and
 * cleared by the exit callbacks, and IsProcessActive, WaitForCompletion and GetElapsed poll them.
 * startTime and endTime are written by every path but RunAndCapture, so the most recently started
 * run owns them. Only one long-lived process is accepted at a time.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

public sealed class ProcessRunner
{
    /// <summary>
    /// The handler gets true with each output line, then false with an empty string once the
    /// process has exited.
    /// </summary>
    public delegate void OutputHandler(bool isData, string line);

    /// <summary>
    /// When null, capture output accumulates in outputBuffer instead.
    /// </summary>
    private OutputHandler outputHandler;
    private DateTime startTime;
    private DateTime endTime;
    private Process process;
    private bool isRunning;
    /// <summary>
    /// Lines collected by CaptureOutputWithShell when no handler is set; it is reset at the start
    /// of each capture.
    /// </summary>
    private string outputBuffer;
    private bool isCapturing;

    public ProcessRunner()
    {
        Reset();
    }

    protected void Reset()
    {
        isRunning = false;
        endTime = DateTime.Now;
        startTime = endTime;
        outputBuffer = string.Empty;
        isCapturing = false;
    }

    public void SetOutputHandler(OutputHandler handler)
    {
        outputHandler = handler;
    }

    /// <summary>
    /// Standard error is read asynchronously while standard output is read to the end on this
    /// thread, so neither full pipe can block the child. Only the standard output text is returned.
    /// </summary>
    public string RunAndCapture(string command, string arguments, string workingDirectory)
    {
        // The program and an argument prefix come from resource strings; the command and the
        // arguments follow that prefix, joined by a separator string.
        ProcessStartInfo psi = new ProcessStartInfo(ResourceStrings.GetString(-194186085), ResourceStrings.GetString(-194186107) + command + ResourceStrings.GetString(-194190956) + arguments);
        psi.WorkingDirectory = workingDirectory;
        psi.CreateNoWindow = true;
        psi.UseShellExecute = false;
        psi.RedirectStandardError = true;
        psi.RedirectStandardOutput = true;
        Process proc = Process.Start(psi);
        Task<string> error = proc.StandardError.ReadToEndAsync();
        string output = proc.StandardOutput.ReadToEnd();
        error.Wait();
        proc.WaitForExit();
        int exVal = proc.ExitCode;
        proc.Close();
        return output;
    }

    /// <summary>
    /// Blocks until the program exits with no timeout, logs the elapsed milliseconds and the exit
    /// code, and returns ExitCode.
    /// </summary>
    public int RunHidden(string workingDirectory, string fileName, string arguments)
    {
        int exVal = 0;
        using Process proc = new Process();
        ProcessStartInfo psi = new ProcessStartInfo();
        psi.WindowStyle = ProcessWindowStyle.Hidden;
        psi.FileName = fileName;
        psi.WorkingDirectory = workingDirectory;
        psi.Arguments = arguments;
        proc.StartInfo = psi;
        Logger.Info(ResourceStrings.GetString(-194186061) + fileName);
        startTime = DateTime.Now;
        proc.Start();
        
        if (!proc.HasExited)
            proc.WaitForExit();

        if (!proc.HasExited)
            Logger.Warning(ResourceStrings.GetString(-194186074));
        
        if (proc.HasExited)
        {
            // A failure to read ExitCode only logs a warning and leaves exVal at 0.
            try
            {
                exVal = proc.ExitCode;
            }
            catch (Exception)
            {
                Logger.Warning(ResourceStrings.GetString(-194184336));
            }
        }

        endTime = DateTime.Now;
        Logger.Info(ResourceStrings.GetString(-194184423) + endTime.Subtract(startTime).TotalMilliseconds.ToString(ResourceStrings.GetString(-194184393)) + ResourceStrings.GetString(-194184386) + exVal.ToString());
        
        return proc.ExitCode;
    }

    public int Execute(string command)
    {
        return ExecuteWithOptions(command, false);
    }

    /// <summary>
    /// With useShell false, the command is passed as arguments to the program named by a resource
    /// string, and the call waits up to 20000 ms. With useShell true, the command is launched
    /// through the shell and 0 is returned after a 100 ms pause, with no waiting and no timing log.
    /// </summary>
    public int ExecuteWithOptions(string command, bool useShell)
    {
        int exVal = 0;

        using Process proc = new Process();
        ProcessStartInfo psi = new ProcessStartInfo();
        if (!useShell)
        {
            psi.WindowStyle = ProcessWindowStyle.Hidden;
            psi.FileName = ResourceStrings.GetString(-194186085);
            psi.Arguments = ResourceStrings.GetString(-194184235) + command;
        }
        else
        {
            psi.UseShellExecute = true;
            psi.FileName = command;
        }
        proc.StartInfo = psi;
        Logger.Info(ResourceStrings.GetString(-194186061) + command);
        startTime = DateTime.Now;
        proc.Start();
        Thread.Sleep(100);

        if (useShell)
            return 0;

        if (!proc.HasExited)
            proc.WaitForExit(20000);
        
        // After the timeout the process keeps running, a warning is logged and exVal stays 0.
        if (!proc.HasExited)
            Logger.Warning(ResourceStrings.GetString(-194186074));
        
        if (proc.HasExited)
        {
            try
            {
                exVal = proc.ExitCode;
            }
            catch (Exception)
            {
                Logger.Warning(ResourceStrings.GetString(-194184336));
            }
        }
        
        endTime = DateTime.Now;
        Logger.Info(ResourceStrings.GetString(-194184423) + endTime.Subtract(startTime).TotalMilliseconds.ToString(ResourceStrings.GetString(-194184393)) + ResourceStrings.GetString(-194184386) + exVal.ToString());

        return exVal;
    }

    protected void OnOutputDataReceived(object sender, DataReceivedEventArgs e)
    {
        // A null e.Data, which marks the end of the stream, still appends a separator.
        if (outputHandler == null)
        {
            outputBuffer = outputBuffer + e.Data + ResourceStrings.GetString(-194189487);
        }
        else
            outputHandler(true, e.Data);
    }

    /// <summary>
    /// Clearing isCapturing ends a WaitForCompletion loop over a capture run. The (false, empty)
    /// call tells the handler that no more lines will come.
    /// </summary>
    protected void OnProcessExited(object sender, EventArgs e)
    {
        isCapturing = false;
        Logger.Info(ResourceStrings.GetString(-194184253));
        if (outputHandler != null)
            outputHandler(false, string.Empty);
    }

    public string CaptureOutput(string command)
    {
        return CaptureOutputWithShell(command, false);
    }

    /// <summary>
    /// Runs the command through the same interpreter and prefix as ExecuteWithOptions and returns
    /// the lines that OnOutputDataReceived buffered, each followed by a separator string. With
    /// useShellExecute true, output is not redirected and the result is empty. It is also empty
    /// when a handler is set, because the lines go to the handler instead.
    /// </summary>
    public string CaptureOutputWithShell(string command, bool useShellExecute)
    {
        Process proc = new Process();
        ProcessStartInfo psi = new ProcessStartInfo();
        psi.WindowStyle = ProcessWindowStyle.Hidden;
        psi.FileName = ResourceStrings.GetString(-194186085);
        psi.Arguments = ResourceStrings.GetString(-194184235) + command;
        psi.RedirectStandardOutput = !useShellExecute;
        psi.CreateNoWindow = true;
        psi.UseShellExecute = useShellExecute;
        // ASCII decoding applies only to redirected output, which UseShellExecute excludes.
        if (!useShellExecute)
            psi.StandardOutputEncoding = Encoding.ASCII;
        proc.StartInfo = psi;

        proc.EnableRaisingEvents = true;
        proc.Exited += new EventHandler(OnProcessExited);
        proc.OutputDataReceived += new DataReceivedEventHandler(OnOutputDataReceived);
        isCapturing = false;

        Logger.Info(ResourceStrings.GetString(-194184200) + command);
        startTime = DateTime.Now;
        outputBuffer = string.Empty;

        bool bResult = false;
        try
        {
            proc.Start();
            bResult = true;
            isCapturing = true;
        }
        catch (Exception exc)
        {
            Logger.Error(ResourceStrings.GetString(-194184297) + command);
            Logger.Error(exc.ToString());
        }

        if (bResult)
        {
            if (!useShellExecute)
                proc.BeginOutputReadLine();
            // The timed wait caps the run at 10000 ms. When it succeeds, the untimed WaitForExit
            // also waits until the asynchronous output is drained, so the buffer is complete.
            // After a timeout the buffer holds whatever has arrived and the process is left
            // running.
            if (proc.WaitForExit(10000))
                proc.WaitForExit();
        }

        endTime = DateTime.Now;
        Logger.Info(ResourceStrings.GetString(-194184261) + endTime.Subtract(startTime).TotalMilliseconds.ToString(ResourceStrings.GetString(-194184393)) + ResourceStrings.GetString(-194184619));
        return outputBuffer;
    }

    /// <summary>
    /// Splits a command line into program and arguments and starts it through StartProcess. When
    /// the trimmed text starts with the delimiter string and contains it again, the program is the
    /// text between the two occurrences. The arguments are then everything from one character after
    /// the start of the second occurrence.
    /// </summary>
    public bool RunCommandLine(string commandLine)
    {
        bool bResult = false;
        bool bCmd = false;
        string fileName = string.Empty;
        string parameter = string.Empty;
        commandLine = commandLine.Trim();
        if (commandLine.StartsWith(ResourceStrings.GetString(-194190934)))
        {
            int index = commandLine.IndexOf(ResourceStrings.GetString(-194190934), 1);
            if (index >= 1)
            {
                bCmd = true;
                fileName = commandLine.Substring(1, index - 1);
                parameter = commandLine.Substring(index + 1);
            }
        }

        if (!bCmd)
        {
            // Otherwise the text is split at single spaces. The first token is the program and the
            // rest are rejoined with the separator string, so runs of spaces keep their empty
            // tokens.
            var tokens = commandLine.Split(' ');
            fileName = tokens[0];
            for (int i = 1; i < tokens.Length; i++)
            {
                if (i > 1)
                    parameter += ResourceStrings.GetString(-194190956);
                parameter += tokens[i];

            }
        }

        bResult = StartProcess(fileName, parameter);
        return bResult;
    }

    public bool StartProcess(string fileName, string arguments)
    {
        return StartProcessDetailed(fileName, arguments, string.Empty, true);
    }

    /// <summary>
    /// Starts the long-lived process with standard output and input redirected. While a previous
    /// process is still marked running, it returns false without starting anything. On a start
    /// failure it logs the error and clears isRunning again. On success, output lines flow to
    /// OnOutputLine and the exit goes to HandleProcessExit, which clears isRunning.
    /// </summary>
    public bool StartProcessDetailed(string fileName, string arguments, string workingDirectory, bool hideWindow)
    {
        if (isRunning)
        {
            Logger.Warning(ResourceStrings.GetString(-194184637));
            return false;
        }

        endTime = DateTime.Now;
        startTime = endTime;

        process = new Process();
        process.StartInfo.RedirectStandardOutput = true;
        process.StartInfo.RedirectStandardInput = true;
        process.StartInfo.FileName = fileName;
        process.StartInfo.UseShellExecute = false;
        process.StartInfo.Arguments = arguments;
        process.StartInfo.CreateNoWindow = hideWindow;
        process.StartInfo.WorkingDirectory = workingDirectory;

        Logger.Info(ResourceStrings.GetString(-194184678) + fileName + ResourceStrings.GetString(-194184645) + arguments);
        bool bResult = false;
        isRunning = true;
        try
        {
            process.Start();
            bResult = true;
        }
        catch (Exception exc)
        {
            Logger.Error(ResourceStrings.GetString(-194184662) + fileName + ResourceStrings.GetString(-194184464) + arguments);
            Logger.Error(exc.ToString());
            isRunning = false;
            bResult = false;
        }

        if (bResult)
        {
            endTime = DateTime.Now;
            startTime = endTime;
            isRunning = true;
            Logger.Info(ResourceStrings.GetString(-194184480));
            process.OutputDataReceived += new DataReceivedEventHandler(OnOutputLine);
            process.Exited += new EventHandler(HandleProcessExit);
            process.BeginOutputReadLine();
            // Raising events only now still reports an exit that came before the handler was added.
            process.EnableRaisingEvents = true;
        }

        return bResult;
    }

    /// <summary>
    /// Null and empty lines are dropped. The log gets the untrimmed line only when something is
    /// left after trimming. The handler gets the trimmed text, which is empty for a line of blanks.
    /// </summary>
    protected void OnOutputLine(object sender, DataReceivedEventArgs e)
    {
        if (!string.IsNullOrEmpty(e.Data))
        {
            string str = e.Data;
            str = str.Trim();
            if (str.Length > 0)
                Logger.Info(ResourceStrings.GetString(-194184565) + e.Data);

            if (outputHandler != null)
                outputHandler(true, str);
        }
    }

    /// <summary>
    /// Returns false without writing when no long-lived process is running; once HandleProcessExit
    /// has run, isRunning is false and the process is not touched.
    /// </summary>
    public bool WriteInput(string text)
    {
        bool rVal = isRunning;
        if (rVal)
        {
            process.StandardInput.Write(text);
        }
        return rVal;
    }

    public bool WriteInputLine(string text)
    {
        bool rVal = isRunning;
        if (rVal)
        {
            process.StandardInput.WriteLine(text);
        }
        return rVal;
    }

    /// <summary>
    /// Returns null when nothing is running.
    /// </summary>
    public StreamWriter GetInputWriter()
    {
        if (!isRunning)
            return null;
        return process.StandardInput;
    }

    public bool IsProcessActive()
    {
        if (isRunning || isCapturing)
            return true;
        return false;
    }

    /// <summary>
    /// Returns false at once if nothing is active after a 10 ms pause. Otherwise it polls every
    /// millisecond until the exit callbacks clear the flags or timeoutMs passes. For timeoutMs 5000
    /// and a process still running after 5 s, it returns false and the process keeps running.
    /// </summary>
    public bool WaitForCompletion(double timeoutMs)
    {
        bool bOk = true;
        Thread.Sleep(10);

        if (!IsProcessActive())
        {
            Logger.Warning(ResourceStrings.GetString(-194184526));
            return false;
        }

        DateTime starttime = DateTime.Now;
        while (IsProcessActive())
        {
            Thread.Sleep(1);
            if (DateTime.Now.Subtract(starttime).TotalMilliseconds > timeoutMs)
            {
                bOk = false;
                break;
            }
        }

        Logger.Info(ResourceStrings.GetString(-194184885) + bOk.ToString());
        return bOk;
    }

    /// <summary>
    /// A gap under 2 ms between endTime and startTime during an active run means no exit has been
    /// recorded yet; this includes a negative gap when endTime is left from an earlier run. In that
    /// case the time since start is returned. Once an exit callback sets endTime, the fixed span is
    /// returned.
    /// </summary>
    public TimeSpan GetElapsed()
    {
        if (IsProcessActive())
        {
            if (endTime.Subtract(startTime).TotalMilliseconds < 2.0)
                return DateTime.Now.Subtract(startTime);
        }

        return endTime.Subtract(startTime);
    }

    protected void HandleProcessExit(object sender, EventArgs e)
    {
        // Cleared first so that StartProcessDetailed accepts a new process even while this
        // callback is still finishing.
        isRunning = false;
        endTime = DateTime.Now;

        Logger.Info(ResourceStrings.GetString(-194184933) + GetElapsed().TotalMilliseconds.ToString(ResourceStrings.GetString(-194184393)) + ResourceStrings.GetString(-194184619));
        if (outputHandler != null)
            outputHandler(false, string.Empty);

        try
        {
            // Waits for the rest of the output, which Close would otherwise drop. The sender is the process
            // that exited: the field may already hold the next one.
            Process exited = (Process)sender;
            exited.WaitForExit();
            exited.Close();
        }
        catch (Exception)
        {
        }
    }
}
