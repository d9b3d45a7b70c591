/*
 * Command-line entry point that parses arguments, configures a LicenseManager, carries out one
 * licence action and returns a numeric exit code. Run drives the process: it answers version and
 * help requests first, then builds ActivationOptions, resolves the action name, derives the
 * licence name from the email option, loads the key (optionally from a file) and verifies it
 * before choosing a branch. Most branches delegate to LicenseManager. One branch also activates
 * locally, then posts the resulting file to a web service through UploadFile and retries once
 * against a second address. Messages from this class and from the manager's callback all go
 * through Log to standard output.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;

internal sealed class Program
{
  /// <summary>
  /// Filled by Run from the parsed command line before any option is read, and read by every later
  /// lookup in Run.
  /// </summary>
  private static CommandArgs commandArgs;

  static Program()
  {
  }

  public static int Main(string[] args) => Program.Run(args);

  public static string GetVersion()
  {
    // Four-part version of the running assembly, for example 1.2.0.0. It is printed for a version
    // request, appended to the usage banner and stored as the options tag.
    return Assembly.GetExecutingAssembly().GetName().Version.ToString(4);
  }

  /// <summary>
  /// Writes the usage text one line at a time. Two lines append the manager's ProductCode, which
  /// Run also uses as the default key value.
  /// </summary>
  public static void PrintUsage(LicenseManager registration)
  {
    Program.Log(false, ResourceStrings.GetString(-194184080) + Program.GetVersion());
    Program.Log(false, ResourceStrings.GetString(-194184171));
    Program.Log(false, ResourceStrings.GetString(-194183975));
    Program.Log(false, ResourceStrings.GetString(-194184057));
    Program.Log(false, ResourceStrings.GetString(-194198715));
    Program.Log(false, ResourceStrings.GetString(-194198732));
    Program.Log(false, ResourceStrings.GetString(-194198559));
    Program.Log(false, ResourceStrings.GetString(-194198960));
    Program.Log(false, ResourceStrings.GetString(-194198943));
    Program.Log(false, ResourceStrings.GetString(-194198832));
    Program.Log(false, ResourceStrings.GetString(-194198906));
    Program.Log(false, ResourceStrings.GetString(-194199219));
    Program.Log(false, ResourceStrings.GetString(-194190956));
    Program.Log(false, ResourceStrings.GetString(-194199234));
    Program.Log(false, ResourceStrings.GetString(-194199064) + registration.ProductCode);
    Program.Log(false, ResourceStrings.GetString(-194199111));
    Program.Log(false, ResourceStrings.GetString(-194199064) + registration.ProductCode);
    Program.Log(false, ResourceStrings.GetString(-194199428));
    Program.Log(false, ResourceStrings.GetString(-194199509));
    Program.Log(false, ResourceStrings.GetString(-194199393));
    Program.Log(false, ResourceStrings.GetString(-194197696));
    Program.Log(false, ResourceStrings.GetString(-194197701));
    Program.Log(false, ResourceStrings.GetString(-194197530));
    Program.Log(false, ResourceStrings.GetString(-194190956));
    Program.Log(false, ResourceStrings.GetString(-194197623));
    Program.Log(false, ResourceStrings.GetString(-194197894));
  }

  /// <summary>
  /// Sends a multipart/form-data POST that holds each pair in nvc as a form field, followed by the
  /// file's bytes, and returns the response body as text. On failure it logs the exception and
  /// returns an empty string. It sets sc only when the exception message contains one of four
  /// markers; otherwise sc stays OK even though nothing came back, so callers have to test for an
  /// empty reply.
  /// </summary>
  public static string UploadFile(string url, string file, string paramName, string contentType, NameValueCollection nvc, out HttpStatusCode sc)
  {
    // The boundary is a fixed prefix plus the current tick count, so it differs between calls. The
    // same value goes into the Content-Type header and every separator line.
    string boundary = ResourceStrings.GetString(-194197978) + DateTime.Now.Ticks.ToString(ResourceStrings.GetString(-194197820));
    byte[] boundaryBytes = Encoding.ASCII.GetBytes(ResourceStrings.GetString(-194197812) + boundary + ResourceStrings.GetString(-194189487));
    // sc starts as OK and can only change in the catch block below.
    sc = HttpStatusCode.OK;
    HttpWebRequest httpWebRequest = (HttpWebRequest) WebRequest.Create(url);
    httpWebRequest.ContentType = ResourceStrings.GetString(-194197767) + boundary;
    httpWebRequest.Method = ResourceStrings.GetString(-194197860);
    httpWebRequest.KeepAlive = true;
    // The request authenticates with the default credentials of the user running the process.
    httpWebRequest.Credentials = CredentialCache.DefaultCredentials;
    using Stream requestStream = httpWebRequest.GetRequestStream();
    string format = ResourceStrings.GetString(-194197879);
    foreach (string name in nvc.Keys)
    {
      // The boundary line is written before every form field and again before the file part;
      // trailerBytes closes the body with the final boundary.
      requestStream.Write(boundaryBytes, 0, boundaryBytes.Length);
      string field = string.Format(format, name, nvc[name]);
      byte[] fieldBytes = Encoding.UTF8.GetBytes(field);
      requestStream.Write(fieldBytes, 0, fieldBytes.Length);
    }
    requestStream.Write(boundaryBytes, 0, boundaryBytes.Length);
    // The file part's header names the form parameter, uses the file path as the file name and
    // declares contentType.
    string fileHeader = string.Format(ResourceStrings.GetString(-194198207), paramName, file, contentType);
    byte[] fileHeaderBytes = Encoding.UTF8.GetBytes(fileHeader);
    requestStream.Write(fileHeaderBytes, 0, fileHeaderBytes.Length);
    using FileStream fileStream = new FileStream(file, FileMode.Open, FileAccess.Read);
    // The file is copied in 4096-byte chunks, so it never has to fit in memory. A 10,000-byte file
    // is sent as 4096 + 4096 + 1808 bytes.
    byte[] buffer = new byte[4096];
    int count;
    while ((count = fileStream.Read(buffer, 0, buffer.Length)) != 0)
      requestStream.Write(buffer, 0, count);
    fileStream.Close();
    // The closing boundary uses a different suffix from boundaryBytes, which marks the end of the
    // body.
    byte[] trailerBytes = Encoding.ASCII.GetBytes(ResourceStrings.GetString(-194197812) + boundary + ResourceStrings.GetString(-194198215));
    requestStream.Write(trailerBytes, 0, trailerBytes.Length);
    requestStream.Close();
    WebResponse webResponse = null;
    string reply = string.Empty;
    try
    {
      // GetResponse throws for error status codes as well as for network failures, so both reach
      // the catch block.
      webResponse = httpWebRequest.GetResponse();
      reply = new StreamReader(webResponse.GetResponseStream()).ReadToEnd();
      webResponse.Close();
    }
    catch (Exception ex)
    {
      string message = ex.Message;
      Program.Log(true, ResourceStrings.GetString(-194198234) + ex.Message);
      // The status is inferred from the exception text. If several markers appear, the later
      // checks win, and a message with none leaves sc at OK.
      if (message.IndexOf(ResourceStrings.GetString(-194198064)) > 0)
        sc = HttpStatusCode.BadRequest;
      if (message.IndexOf(ResourceStrings.GetString(-194198052)) > 0)
        sc = HttpStatusCode.PaymentRequired;
      if (message.IndexOf(ResourceStrings.GetString(-194198072)) > 0)
        sc = HttpStatusCode.Forbidden;
      if (message.IndexOf(ResourceStrings.GetString(-194198028)) > 0)
        sc = HttpStatusCode.NotFound;
      // webResponse is assigned only after GetResponse succeeds, so it is non-null here only when
      // reading the body failed.
      if (webResponse != null)
      {
        webResponse.Close();
        webResponse = null;
      }
    }
    finally
    {
      httpWebRequest = null;
    }
    return reply;
  }

  public static string GetConfigPath(CommandArgs dict)
  {
    // Uses the first option and falls back to the second only when the first lookup returns its
    // own default. The second option's default becomes the result when neither is given.
    string str = dict.GetValue(ResourceStrings.GetString(-194198048), ResourceStrings.GetString(-194198034));
    if (str == ResourceStrings.GetString(-194198034))
      str = dict.GetValue(ResourceStrings.GetString(-194198120), ResourceStrings.GetString(-194198137));
    return str;
  }

  /// <summary>
  /// isError is ignored; every message goes to standard output.
  /// </summary>
  private static void Log(bool isError, string s)
  {
    Console.WriteLine(s);
  }

  /// <summary>
  /// Returns 0 on success and 1 for an unusable working directory, a missing licence name or an
  /// unknown action. It returns 5 for a missing or unverified key and 6 for a missing key file.
  /// Upload failures give 7 (bad request), 8 (payment required), 6 (forbidden), 5 (not found) or 9
  /// (other). Other values come straight from the LicenseManager calls.
  /// </summary>
  public static int Run(string[] args)
  {
    int result = 0;
    string action = string.Empty;
    bool keyVerified = false;
    LicenseManager registration = new LicenseManager();
    // The manager reports through the same Log method, so its messages share this program's
    // output.
    registration.SetCallback(new ConditionalMessageHandler(Program.Log));
    Program.commandArgs = ArgumentParser.Parse(args);
    // Version and help are checked before any other option is read. Both exit with 0 without
    // touching the key or any files.
    if (Program.commandArgs.IsVersionRequested())
    {
      Program.Log(false, Program.GetVersion());
      return 0;
    }
    if (Program.commandArgs.IsHelpRequested())
    {
      Program.PrintUsage(registration);
      return 0;
    }
    // The options go to the manager before any action runs. provider hands it the parsed argument
    // set, and overwrite is checked again later before activation.
    ActivationOptions options = new ActivationOptions();
    options.overwrite = Program.commandArgs.GetFlag(ResourceStrings.GetString(-194198132), false);
    options.provider = Program.commandArgs;
    options.silent = Program.commandArgs.GetFlag(ResourceStrings.GetString(-194198088), false);
    options.tag = Program.GetVersion();
    registration.SetOptions(options);
    // The action comes from an option value, lowercased and trimmed, and then passes through each
    // OverrideIfPresent call in turn. Each call gets the previous result, so only the value left
    // after the last call reaches the dispatch. Some pairs of switches yield the same action, such
    // as the two that lead to the import branch.
    action = Program.commandArgs.GetValue(ResourceStrings.GetString(-194198107), ResourceStrings.GetString(-194198034)).ToLower().Trim();
    action = Program.commandArgs.OverrideIfPresent(ResourceStrings.GetString(-194198446), action, ResourceStrings.GetString(-194198446));
    action = Program.commandArgs.OverrideIfPresent(ResourceStrings.GetString(-194198435), action, ResourceStrings.GetString(-194198446));
    action = Program.commandArgs.OverrideIfPresent(ResourceStrings.GetString(-194198455), action, ResourceStrings.GetString(-194198455));
    action = Program.commandArgs.OverrideIfPresent(ResourceStrings.GetString(-194198409), action, ResourceStrings.GetString(-194198409));
    action = Program.commandArgs.OverrideIfPresent(ResourceStrings.GetString(-194189219), action, ResourceStrings.GetString(-194198431));
    action = Program.commandArgs.OverrideIfPresent(ResourceStrings.GetString(-194198431), action, ResourceStrings.GetString(-194198431));
    action = Program.commandArgs.OverrideIfPresent(ResourceStrings.GetString(-194198418), action, ResourceStrings.GetString(-194198418));
    action = Program.commandArgs.OverrideIfPresent(ResourceStrings.GetString(-194198503), action, ResourceStrings.GetString(-194198503));
    action = Program.commandArgs.OverrideIfPresent(ResourceStrings.GetString(-194198524), action, ResourceStrings.GetString(-194198524));
    action = Program.commandArgs.OverrideIfPresent(ResourceStrings.GetString(-194198480), action, ResourceStrings.GetString(-194198480));
    string account = string.Empty;
    string licenseName = string.Empty;
    // The email comes from one option or, if that is empty, a second one. It is lowercased and,
    // when non-empty, becomes the licence name.
    string email = Program.commandArgs.GetValue(ResourceStrings.GetString(-194188585), string.Empty);
    if (string.IsNullOrEmpty(email))
      email = Program.commandArgs.GetValue(ResourceStrings.GetString(-194198467), string.Empty);
    email = email.ToLower();
    string password = Program.commandArgs.GetValue(ResourceStrings.GetString(-194188607), string.Empty);
    if (!string.IsNullOrEmpty(email))
    {
      // For actions matching either marker, the email also becomes the account and the licence
      // name gets a suffix. Otherwise account stays empty, and account is later sent in the upload
      // query and used to name the saved reply file.
      if (action.IndexOf(ResourceStrings.GetString(-194189219)) >= 0 || action.ToLower().IndexOf(ResourceStrings.GetString(-194198486)) >= 0)
      {
        account = email;
        licenseName = email + ResourceStrings.GetString(-194187835);
      }
      else
        licenseName = email;
    }
    Program.commandArgs.GetValue(ResourceStrings.GetString(-194189290), registration.LicenseType);
    string key = Program.commandArgs.GetValue(ResourceStrings.GetString(-194191010), registration.ProductCode);
    // A key that starts with the marker is read as a path to a file holding the key. The first
    // character after trimming is dropped, and the file must exist or Run returns 6. Two strings
    // are stripped from the file's text before it is trimmed.
    if (key.IndexOf(ResourceStrings.GetString(-194198313)) == 0)
    {
      string path = key.Trim().Substring(1);
      if (!File.Exists(path))
      {
        Program.Log(true, ResourceStrings.GetString(-194198305) + path + ResourceStrings.GetString(-194198273));
        return 6;
      }
      key = File.ReadAllText(path).Replace(ResourceStrings.GetString(-194189487), string.Empty).Replace(ResourceStrings.GetString(-194191176), string.Empty).Trim();
    }
    // The key is verified once, here. The import, activation and upload branches stop when
    // verification failed; the branches calling Register, Unregister, ExportLicenseToFile,
    // WriteSignedFile and VerifyFileContents do not check it.
    keyVerified = registration.VerifyKey(key);
    Program.commandArgs.GetValue(ResourceStrings.GetString(-194189251), registration.CreatedUtc.ToString(ResourceStrings.GetString(-194189076))).Replace(ResourceStrings.GetString(-194187608), ResourceStrings.GetString(-194190956));
    Program.commandArgs.GetValue(ResourceStrings.GetString(-194189267), registration.ExpiryUtc.ToString(ResourceStrings.GetString(-194189076))).Replace(ResourceStrings.GetString(-194187608), ResourceStrings.GetString(-194190956));
    Program.commandArgs.GetValue(ResourceStrings.GetString(-194189089), registration.CutoffUtc.ToString(ResourceStrings.GetString(-194189076))).Replace(ResourceStrings.GetString(-194187608), ResourceStrings.GetString(-194190956));
    // These paths are composed before SetBasePath runs below. folder is recomposed in the branches
    // that use it, once the base path and licence name are final, but subfolderPath and
    // extendedPath are not.
    string subfolderPath = registration.ComposeSubfolderPath(licenseName);
    string folder = registration.ComposeFolder(licenseName);
    string extendedPath = registration.ComposeExtendedPath(licenseName);
    string basePath = Program.commandArgs.GetValue(ResourceStrings.GetString(-194198291), string.Empty);
    if (!string.IsNullOrEmpty(basePath))
    {
      // A separator is appended when missing, so that the prefix later removed with
      // folder.Substring(basePath.Length) ends on a separator.
      if (basePath[basePath.Length - 1] != MachineProfile.GetSeparatorChar())
        basePath += MachineProfile.GetSeparator();
      registration.SetBasePath(basePath);
    }
    string workingDirectory = Program.commandArgs.GetValue(ResourceStrings.GetString(-194198380), string.Empty);
    if (!string.IsNullOrEmpty(workingDirectory))
    {
      // Only a trailing backslash is removed before the directory change, and a failed change ends
      // Run with 1. Relative paths used later, such as the saved upload reply, resolve against
      // this directory.
      if (workingDirectory[workingDirectory.Length - 1] == '\\')
        workingDirectory = workingDirectory.Substring(0, workingDirectory.Length - 1);
      try
      {
        Directory.SetCurrentDirectory(workingDirectory);
      }
      catch (Exception ex)
      {
        Program.Log(true, ResourceStrings.GetString(-194198397) + ex.Message);
        return 1;
      }
    }
    // The licence name comes only from the email, so without an email Run stops here with 1.
    if (string.IsNullOrEmpty(licenseName))
    {
      Program.Log(true, ResourceStrings.GetString(-194198356));
      return 1;
    }
    // An explicit option replaces the composed subfolder path. Only the WriteSignedFile and
    // VerifyFileContents branches use it.
    subfolderPath = Program.commandArgs.GetValue(ResourceStrings.GetString(-194196713), subfolderPath);
    // This action name is an alias, rewritten so the register branch below handles it.
    if (action == ResourceStrings.GetString(-194196735))
      action = ResourceStrings.GetString(-194198455);
    if (action == ResourceStrings.GetString(-194198455))
    {
      result = registration.Register(licenseName);
    }
    else if (action == ResourceStrings.GetString(-194198409))
    {
      result = registration.Unregister(licenseName);
    }
    else if (action == ResourceStrings.GetString(-194198435) || action == ResourceStrings.GetString(-194198446))
    {
      // A failed key check waits five seconds before returning 5, so every attempt with a wrong
      // key takes at least that long.
      if (!keyVerified)
      {
        System.Threading.Thread.Sleep(5000);
        result = 5;
        Program.Log(true, ResourceStrings.GetString(-194196724));
        return 5;
      }
      result = registration.ImportLicense(extendedPath, licenseName);
    }
    else if (action == ResourceStrings.GetString(-194198480) || action == ResourceStrings.GetString(-194198431))
    {
      if (action == ResourceStrings.GetString(-194198431))
      {
        // A key equal to ProductCode, which is the default when no key option is given, is
        // rejected before the verification result is consulted.
        if (key == registration.ProductCode)
        {
          Program.Log(true, ResourceStrings.GetString(-194196525));
          return 5;
        }
        if (!keyVerified)
        {
          System.Threading.Thread.Sleep(5000);
          result = 5;
          Program.Log(true, ResourceStrings.GetString(-194196724));
          return 5;
        }
      }
      // One particular licence name is swapped for another before any path is composed from it.
      if (licenseName == ResourceStrings.GetString(-194198137))
        licenseName = ResourceStrings.GetString(-194196582);
      if (action == ResourceStrings.GetString(-194198480))
      {
        string exportPath = string.Empty;
        // Export sends the lowercased email, the raw password and the key. On success it reports
        // the path the manager wrote.
        result = registration.ExportLicenseToFile(email.Trim().ToLower(), password, key, out exportPath);
        if (result == 0)
          Program.Log(false, ResourceStrings.GetString(-194196608) + exportPath + ResourceStrings.GetString(-194196569));
      }
      else
      {
        // The folder is recomposed because the licence name may have changed just above. It holds
        // the base path, which ActivateLicense puts in front of the name itself.
        folder = registration.ComposeFolder(licenseName);
        // Activation runs only when the licence file is absent or overwrite was requested.
        // Otherwise result keeps its initial 0, so the run still ends as a success.
        if (!registration.FileExists(folder) || options.overwrite)
        {
          result = registration.ActivateLicense(account, licenseName, folder.Substring(basePath.Length), email.Trim().ToLower(), password.Trim().ToLower(), key);
          if (result == 0)
            Program.Log(false, ResourceStrings.GetString(-194196906) + folder + ResourceStrings.GetString(-194196569));
        }
        else
          Program.Log(false, ResourceStrings.GetString(-194196916) + folder + ResourceStrings.GetString(-194196976));
      }
    }
    else if (action == ResourceStrings.GetString(-194198418))
    {
      if (key == registration.ProductCode)
      {
        Program.Log(true, ResourceStrings.GetString(-194196984));
        return 5;
      }
      if (licenseName == ResourceStrings.GetString(-194198137))
        licenseName = ResourceStrings.GetString(-194196582);
      // The service address has a built-in default, and it may be replaced by a fallback address
      // after the first upload attempt.
      string serviceUrl = Program.commandArgs.GetValue(ResourceStrings.GetString(-194196742), ResourceStrings.GetString(-194196758));
      folder = registration.ComposeFolder(licenseName);
      if (!keyVerified)
      {
        System.Threading.Thread.Sleep(5000);
        Program.Log(true, ResourceStrings.GetString(-194196724));
        result = 5;
        return 5;
      }
      // result is reset so that an existing file that is not overwritten still counts as success
      // and is still uploaded.
      result = 0;
      if (!registration.FileExists(folder) || options.overwrite)
        result = registration.ActivateLicense(account, licenseName, folder.Substring(basePath.Length), email.Trim().ToLower(), password.Trim().ToLower(), key);
      else
        Program.Log(false, ResourceStrings.GetString(-194196860) + folder + ResourceStrings.GetString(-194196824));
      if (result == 0)
      {
        HttpStatusCode sc = HttpStatusCode.OK;
        // The query carries account, password and key, each with one string replaced by another.
        // The password is trimmed and lowercased, while the key keeps its case.
        string query = ResourceStrings.GetString(-194197183);
        query = string.Concat(new string[7]
        {
          query,
          ResourceStrings.GetString(-194197124),
          account.ToLower().Replace(ResourceStrings.GetString(-194190956), ResourceStrings.GetString(-194187608)),
          ResourceStrings.GetString(-194197137),
          password.Trim().Replace(ResourceStrings.GetString(-194190956), ResourceStrings.GetString(-194187608)).ToLower(),
          ResourceStrings.GetString(-194197222),
          key.Replace(ResourceStrings.GetString(-194190956), ResourceStrings.GetString(-194190894))
        });
        NameValueCollection nvc = new NameValueCollection();
        nvc.Add(ResourceStrings.GetString(-194197242), ResourceStrings.GetString(-194197198));
        Program.Log(false, ResourceStrings.GetString(-194197192));
        int attempt = 0;
        string reply;
        // The file is uploaded at most twice. On the first attempt, a 400, 403 or 402 stops the
        // loop at once by jumping attempt to 999. An empty reply, or one holding the not-found
        // marker, switches to the fallback address and clears reply. For example, after an empty
        // first reply attempt becomes 1, the second call runs, attempt becomes 2 and the loop
        // ends.
        do
        {
          reply = string.Empty;
          try
          {
            reply = Program.UploadFile(serviceUrl + query, folder, ResourceStrings.GetString(-194197046), ResourceStrings.GetString(-194197004), nvc, out sc);
          }
          catch (Exception)
          {
            // Exceptions from UploadFile count as an empty reply, so they also lead to the
            // fallback retry.
            reply = string.Empty;
          }
          if (attempt == 0)
          {
            switch (sc)
            {
              case HttpStatusCode.BadRequest:
              case HttpStatusCode.Forbidden:
              case HttpStatusCode.PaymentRequired:
                attempt = 999;
                break;
              default:
                if (reply == string.Empty || reply.IndexOf(ResourceStrings.GetString(-194198028)) > 0)
                {
                  serviceUrl = ResourceStrings.GetString(-194197020);
                  reply = string.Empty;
                }
                break;
            }
          }
          ++attempt;
        }
        while (attempt < 2 && reply == string.Empty);
        // A reply counts as a licence only if it is longer than 250 characters and contains both
        // markers. It is then written to a file named from account in the current directory.
        if (reply.Length > 250 && reply.IndexOf(ResourceStrings.GetString(-194197109)) > 0 && reply.IndexOf(ResourceStrings.GetString(-194197066)) > 0)
        {
          string path = account + ResourceStrings.GetString(-194187494);
          Program.Log(false, ResourceStrings.GetString(-194197087) + path + ResourceStrings.GetString(-194191234));
          File.WriteAllText(path, reply);
          result = 0;
        }
        else
        {
          // Any other reply gives 9 unless the status maps to a specific code. sc reflects only
          // the last attempt.
          result = 9;
          switch (sc)
          {
            case HttpStatusCode.BadRequest:
              result = 7;
              break;
            case HttpStatusCode.PaymentRequired:
              result = 8;
              break;
            case HttpStatusCode.Forbidden:
              result = 6;
              break;
            case HttpStatusCode.NotFound:
              result = 5;
              break;
          }
          Program.Log(false, ResourceStrings.GetString(-194197377));
        }
      }
    }
    else if (action == ResourceStrings.GetString(-194198503))
    {
      result = registration.WriteSignedFile(licenseName, licenseName, subfolderPath);
    }
    else if (action == ResourceStrings.GetString(-194198524))
    {
      result = registration.VerifyFileContents(string.Empty, licenseName, subfolderPath);
    }
    else
    {
      // Any action not matched above ends Run with 1.
      Program.Log(true, ResourceStrings.GetString(-194197498) + action + ResourceStrings.GetString(-194197463));
      result = 1;
    }
    // The final line reports the numeric code, which Main also returns as the process exit code.
    if (result != 0)
      Program.Log(true, ResourceStrings.GetString(-194197268) + result.ToString());
    else
      Program.Log(false, ResourceStrings.GetString(-194197314));
    return result;
  }
}
