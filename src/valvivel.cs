/*
 * Writes trace output to a file whose path is rebuilt from a time-based pattern, so output moves
 * to a new file when the expanded path changes. Each write or flush first calls EnsureWriterOpen.
 * That call re-expands the pattern when the hour, day or month has changed, or more than an hour
 * has passed, and closes the old writer if the path differs. It then opens a writer lazily.
 * FlushIfIdle flushes once the interval has passed. LookupTables holds two shared name-to-number
 * maps.
 */
using System;
using System.Diagnostics;
using System.IO;
public delegate void LogMessageHandler(string message);
public delegate void ConditionalMessageHandler(bool condition, string message);
public sealed class RollingFileTraceListener:System.Diagnostics.TraceListener
{
     internal System.IO.TextWriter Writer;
     private string pathPattern=string.Empty;
     /// <summary>
     /// Starts at construction time, so a write within the same hour keeps the path expanded by the
     /// constructor.
     /// </summary>
     private System.DateTime lastCheckTime=System.DateTime.Now;
     private string currentPath=string.Empty;
     private bool append=true;
     /// <summary>
     /// Whole seconds that must be exceeded before a write triggers a flush.
     /// </summary>
     private int flushIntervalSeconds=10;
     private System.DateTime lastFlushTime=System.DateTime.Now;
     private string reserved=string.Empty;
     public RollingFileTraceListener(){}
     public RollingFileTraceListener(System.IO.Stream stream): this(stream,string.Empty){}
     public RollingFileTraceListener(System.IO.TextWriter writer): this(writer,string.Empty){}
     public RollingFileTraceListener(string pattern)
     {
this.pathPattern=pattern;
this.lastCheckTime=System.DateTime.Now;
this.currentPath=this.ExpandPathTokens(System.DateTime.Now);
     }
     public RollingFileTraceListener(string pattern,bool appendToFile)
     {
this.pathPattern=pattern;
this.lastCheckTime=System.DateTime.Now;
this.currentPath=this.ExpandPathTokens(System.DateTime.Now);
this.append=appendToFile;
     }
     public RollingFileTraceListener( string pattern, bool appendToFile, int flushSeconds)
     {
this.pathPattern=pattern;
this.lastCheckTime=System.DateTime.Now;
this.currentPath=this.ExpandPathTokens(System.DateTime.Now);
this.append=appendToFile;
this.flushIntervalSeconds=flushSeconds;
     }
     /// <summary>
     /// Leaves the pattern and path empty, so later re-expansions return the same empty path and
     /// the given writer is kept.
     /// </summary>
     public RollingFileTraceListener(System.IO.Stream stream,string name)
: base(name)
     {
if (stream==null)
{
throw new System.ArgumentNullException(ResourceStrings.GetString(-194185022));
}
this.Writer=new System.IO.StreamWriter(stream);
     }
     public RollingFileTraceListener(System.IO.TextWriter writer,string name)
: base(name)
     {
if (writer==null)
{
throw new System.ArgumentNullException(ResourceStrings.GetString(-194185011));
}
this.Writer=writer;
     }
     /// <summary>
     /// The path is its own pattern, so it stays the same at each change of hour.
     /// </summary>
     public RollingFileTraceListener(string path,string name)
: base(name)
     {
this.pathPattern=path;
this.currentPath=path;
     }
     public System.IO.TextWriter GetWriter()
     {
// Returns null when no writer could be opened.
this.EnsureWriterOpen();
return this.Writer;
     }
     public void SetWriter(System.IO.TextWriter writer)
     {
this.Writer=writer;
     }
     public void ChangePath(string pattern, bool appendToFile)
     {
this.pathPattern=pattern;
this.append=appendToFile;
// MinValue is more than an hour before any real time, so the next EnsureWriterOpen always
// re-expands; if the result equals the current path, the open writer is kept and the new append
// setting waits for a reopen.
this.lastCheckTime=System.DateTime.MinValue;
     }
     protected string ExpandPathTokens(System.DateTime time)
     {
string path=this.pathPattern;
// Replacements run in this order, so a token replaced earlier is gone before later tokens are
// searched.
path=path.Replace(ResourceStrings.GetString(-194184762),time.ToString(ResourceStrings.GetString(-194184756)));
path=path.Replace(ResourceStrings.GetString(-194184706),time.ToString(ResourceStrings.GetString(-194186503)));
path=path.Replace(ResourceStrings.GetString(-194184725),time.ToString(ResourceStrings.GetString(-194184809)));
path=path.Replace(ResourceStrings.GetString(-194184804),time.ToString(ResourceStrings.GetString(-194184809)));
path=path.Replace(ResourceStrings.GetString(-194184824),time.ToString(ResourceStrings.GetString(-194184778)));
path=path.Replace(ResourceStrings.GetString(-194184771),time.ToString(ResourceStrings.GetString(-194184778)));
path=path.Replace(ResourceStrings.GetString(-194184789),time.ToString(ResourceStrings.GetString(-194185136)));
path=path.Replace(ResourceStrings.GetString(-194185122),time.ToString(ResourceStrings.GetString(-194185136)));
path=path.Replace(ResourceStrings.GetString(-194185141),time.ToString(ResourceStrings.GetString(-194185097)));
path=path.Replace(ResourceStrings.GetString(-194185092),time.ToString(ResourceStrings.GetString(-194185111)));
path=path.Replace(ResourceStrings.GetString(-194185193),time.ToString(ResourceStrings.GetString(-194185187)));
path=path.Replace(ResourceStrings.GetString(-194185212),time.ToString(ResourceStrings.GetString(-194185187)));
path=path.Replace(ResourceStrings.GetString(-194185166),time.ToString(ResourceStrings.GetString(-194185160)));
path=path.Replace(ResourceStrings.GetString(-194185177),time.ToString(ResourceStrings.GetString(-194185160)));
path=path.Replace(ResourceStrings.GetString(-194185171),time.ToString(ResourceStrings.GetString(-194184997)));
return path;
     }
     public override void Write(string message)
     {
if (EnsureWriterOpen())
{
if (NeedIndent)
{
WriteIndent();
}
this.Writer.Write(message);
this.FlushIfIdle();
}
     }
     public override void WriteLine(string message)
     {
if (EnsureWriterOpen())
{
if (NeedIndent)
{
WriteIndent();
}
this.Writer.WriteLine(message);
// A line ends here, so the next write begins with indentation.
NeedIndent=true;
this.FlushIfIdle();
}
     }
     protected void FlushIfIdle()
     {
// The cast truncates: with an interval of 10, 10.9 seconds gives 10, which is not enough, so a
// flush needs 11 full seconds.
if ((int)System.DateTime.Now.Subtract(this.lastFlushTime).TotalSeconds>this.flushIntervalSeconds)
{
this.Flush();
}
     }
     public override void Close()
     {
if (this.Writer!=null)
{
this.Writer.Close();
}
// The writer is only dropped; a later write reopens the current path through EnsureWriterOpen.
this.Writer=null;
     }
     public override void Flush()
     {
if (EnsureWriterOpen())
{
// Flush also reopens or rolls the file first, and only resets the timer when a writer exists.
this.lastFlushTime=System.DateTime.Now;
this.Writer.Flush();
}
     }
     internal bool EnsureWriterOpen()
     {
bool opened=true;
System.DateTime now=System.DateTime.Now;
// The elapsed-hours test catches a matching hour, day and month in a different year. Example: last
// check 09:30, now 10:05, so the hour differs and the pattern is re-expanded.
if (now.Hour!=this.lastCheckTime.Hour||now.Day!=this.lastCheckTime.Day||now.Month!=this.lastCheckTime.Month||now.Subtract(this.lastCheckTime).TotalHours>1)
{
this.lastCheckTime=now;
string newPath;
newPath=this.ExpandPathTokens(now);
if (newPath!=this.currentPath)
{
if (this.Writer!=null)
{
this.Writer.Close();
this.Writer=null;
}
this.currentPath=newPath;
}
}

if (this.Writer!=null)
{
return opened;
}
opened=false;
// A null path marks an earlier failed open; further writes fail until a re-expansion yields a new
// path.
if (this.currentPath==null)
{
return opened;
}
int attempt;
// Two attempts at most; the second runs only after an IOException has rewritten the path.
for (attempt=0;attempt<2;attempt++)
{
try
{
this.Writer=new System.IO.StreamWriter(this.currentPath,this.append);
opened=true;
}
catch (System.IO.IOException )
{
System.Reflection.AssemblyName assemblyName;
assemblyName=System.Reflection.Assembly.GetCallingAssembly().GetName();
string directory;
directory=System.IO.Path.GetDirectoryName(new System.Uri(assemblyName.CodeBase).LocalPath);
// Places the expanded pattern under the calling assembly's directory; Path.Combine keeps the
// pattern unchanged if it is rooted.
this.currentPath=System.IO.Path.Combine(directory,this.ExpandPathTokens(now));
continue;
}
catch (System.UnauthorizedAccessException )
{
}
catch (System.Exception )
{
}
// Success and the other caught exceptions both end the loop.
break;
}
if(!opened)
{
this.currentPath=null;
}
return opened;
     }
}
/// <summary>
/// Two static string-to-int dictionaries that stay null until something assigns them.
/// </summary>
internal sealed class LookupTables
{
     internal static System.Collections.Generic.Dictionary<string, int> NameToCodeMap;
     internal static System.Collections.Generic.Dictionary<string, int> NameToSlotMap;
}
