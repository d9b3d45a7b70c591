/*
 * Runs license workflows on files under basePath, pairing LicenseHelper records with an
 * RsaKeyManager store. It creates or deletes named key pairs, writes encrypted license requests
 * and licenses, imports and checks them, and encrypts other content. File paths are plain
 * concatenations of basePath and a name, so basePath must carry its own trailing separator where
 * one is needed. Status messages go to statusHandler as (isError, message), and SetCallback routes
 * the store's log to the same handler. Methods that read options need SetOptions or an options
 * constructor to have run first.
 */
using System;
using System.IO;

public sealed class LicenseManager
{
  /// <summary>
  /// When null, every status message is dropped silently.
  /// </summary>
  protected ConditionalMessageHandler statusHandler;

  /// <summary>
  /// Created by Initialize, which every constructor calls.
  /// </summary>
  protected RsaKeyManager fileStore;

  protected ActivationOptions options;

  public DateTime CreatedUtc;

  public DateTime ExpiryUtc;

  public DateTime CutoffUtc;

  public int Revision;

  public string LicenseType = string.Empty;

  public string LicenseSource = string.Empty;

  public string ProductCode = string.Empty;

  public string Licensee = string.Empty;

  public string Product = string.Empty;

  public string Edition = string.Empty;

  /// <summary>
  /// Prefix for every file path built here. The three-argument constructor sets only this field;
  /// only SetBasePath also passes it on to the store's private directory.
  /// </summary>
  protected string basePath = string.Empty;

  protected string archiveSuffix = string.Empty;

  public LicenseManager()
  {
    this.Initialize();
  }

  public LicenseManager(ActivationOptions activationOptions)
  {
    this.Initialize();
    this.SetOptions(activationOptions);
  }

  public LicenseManager(ActivationOptions activationOptions, string path)
  {
    this.Initialize();
    this.SetOptions(activationOptions);
    this.basePath = path;
  }

  public string GetBasePath()
  {
    return this.basePath;
  }

  /// <summary>
  /// Keeps the store's private directory in step with basePath.
  /// </summary>
  public void SetBasePath(string path)
  {
    this.basePath = path;
    if (this.fileStore != null)
    {
      this.fileStore.SetPrivateDirectory(this.basePath);
    }
  }

  public string GetArchiveSuffix()
  {
    return this.archiveSuffix;
  }

  public void SetArchiveSuffix(string suffix)
  {
    this.archiveSuffix = suffix;
  }

  /// <summary>
  /// Returns the store's public directory, or an empty string with no store.
  /// </summary>
  public string GetStoreLocation()
  {
    if (this.fileStore != null)
    {
      return this.fileStore.GetPublicDirectory();
    }
    return string.Empty;
  }

  public void SetStoreLocation(string location)
  {
    if (this.fileStore != null)
    {
      this.fileStore.SetPublicDirectory(location);
    }
  }

  /// <summary>
  /// ExpiryUtc defaults to 366 days after creation, and CutoffUtc to a fixed local time converted
  /// to UTC. ImportLicense later replaces both with the license's own dates.
  /// </summary>
  private void Initialize()
  {
    this.fileStore = new RsaKeyManager();
    this.CreatedUtc = DateTime.Now.ToUniversalTime();
    this.ExpiryUtc = this.CreatedUtc.AddDays(366.0);
    this.CutoffUtc = new DateTime(2034, 7, 1, 12, 0, 0).ToUniversalTime();
    this.LicenseType = ResourceStrings.GetString(-194189179);
    this.LicenseSource = ResourceStrings.GetString(-194189148);
    this.Revision = 0;
    this.ProductCode = ResourceStrings.GetString(-194187425);
  }

  public void SetOptions(ActivationOptions activationOptions)
  {
    this.options = activationOptions;
  }

  /// <summary>
  /// Sets the store's log handler on every call, so store messages reach the same handler through
  /// Report.
  /// </summary>
  public void SetCallback(ConditionalMessageHandler handler)
  {
    this.statusHandler = handler;
    if (this.fileStore != null)
    {
      this.fileStore.SetLogHandler(new RsaKeyManager.LogHandler(Report));
    }
  }

  public string ComposeFolder(string name)
  {
    return this.basePath + ResourceStrings.GetString(-194187400) + name + ResourceStrings.GetString(-194187411);
  }

  public string AppendExtension(string name)
  {
    return name + ResourceStrings.GetString(-194187494);
  }

  public string ComposeExtendedPath(string name)
  {
    // Joins basePath, name and the extension with no separator of its own.
    return this.basePath + this.AppendExtension(name);
  }

  public string ComposeSubfolderPath(string name)
  {
    return this.basePath + ResourceStrings.GetString(-194187509) + name + ResourceStrings.GetString(-194187411);
  }

  public bool VerifyKey(string key)
  {
    return LicenseHelper.VerifyKey(key);
  }

  /// <summary>
  /// If the pair exists and overwrite is off, the method reports this and keeps the pair. With
  /// overwrite on, it regenerates the pair. It returns 0 on all of these paths.
  /// </summary>
  protected int RegisterFile(string name)
  {
    bool exists = this.fileStore.KeyPairExists(name);
    if (exists && !this.options.overwrite)
    {
      this.ReportInfo(ResourceStrings.GetString(-194187468) + name + ResourceStrings.GetString(-194187298));
      return 0;
    }
    if (exists && this.options.overwrite)
    {
      this.ReportInfo(ResourceStrings.GetString(-194187372) + name + ResourceStrings.GetString(-194187355));
    }
    this.fileStore.GenerateKeyPair(name);
    this.ReportInfo(ResourceStrings.GetString(-194187707) + name + ResourceStrings.GetString(-194191234));
    return 0;
  }

  /// <summary>
  /// Deletion needs overwrite to be on. With it off, an existing pair is reported and left in place
  /// with result 0, as is a missing one. Otherwise the store's delete result is returned, and 0 is
  /// also reported as success.
  /// </summary>
  protected int UnregisterFile(string name)
  {
    bool exists = this.fileStore.KeyPairExists(name);
    if (!exists)
    {
      this.ReportInfo(ResourceStrings.GetString(-194187675) + name + ResourceStrings.GetString(-194191234));
      return 0;
    }
    if (exists && !this.options.overwrite)
    {
      this.ReportInfo(ResourceStrings.GetString(-194187767));
      return 0;
    }
    if (exists && this.options.overwrite)
    {
      this.ReportInfo(ResourceStrings.GetString(-194187543) + name + ResourceStrings.GetString(-194187355));
    }
    int result = this.fileStore.DeleteKeyPair(name);
    if (result == 0)
    {
      this.ReportInfo(ResourceStrings.GetString(-194187634) + name + ResourceStrings.GetString(-194191234));
    }
    return result;
  }

  protected void ReportInfo(string message)
  {
    if (this.statusHandler != null)
    {
      this.statusHandler(false, message);
    }
  }

  protected void ReportError(string message)
  {
    if (this.statusHandler != null)
    {
      this.statusHandler(true, message);
    }
  }

  protected void Report(bool isError, string message)
  {
    if (this.statusHandler != null)
    {
      this.statusHandler(isError, message);
    }
  }

  public int Register(string name)
  {
    int result = this.RegisterFile(name);
    return result;
  }

  public int Unregister(string name)
  {
    int result = this.UnregisterFile(name);
    return result;
  }

  public bool FileExists(string path)
  {
    return File.Exists(path);
  }

  /// <summary>
  /// The path is used as given, without basePath.
  /// </summary>
  public string ReadFileOrEmpty(string path)
  {
    if (this.FileExists(path))
    {
      return File.ReadAllText(path);
    }
    return string.Empty;
  }

  public int ExportLicenseToFile(string name, string product, string reference, out string outputFile)
  {
	    byte[] signature;
	    // The key name is lower-cased, with one resource substring replaced by another, and the
	    // file name wraps it in a prefix and suffix. outputFile is assigned first so the caller
	    // gets the name even when a later step fails.
	    string keyName = name.ToLower().Replace(ResourceStrings.GetString(-194190956), ResourceStrings.GetString(-194187608));
	    string fileName = ResourceStrings.GetString(-194187952) + keyName + ResourceStrings.GetString(-194187958);
	    outputFile = fileName;
	    bool overwrite = this.options.overwrite;
	    // Overwrite is forced off around RegisterFile so an existing key pair is kept, then the
	    // caller's setting is restored.
	    this.options.overwrite = false;
	    int result = this.RegisterFile(keyName);
	    this.options.overwrite = overwrite;
	    if (result != 0)
	    {
		      this.ReportError(ResourceStrings.GetString(-194187916));
		      return result;
	    }
	    ReportInfo info = new ReportInfo();
	    bool filled = LicenseHelper.FillSystemInfo(info, reference);
	    // Tag and notes travel in City and Country, which both serializer forms write.
	    info.City = this.options.tag;
	    info.Country = this.options.notes;
	    if (!filled)
	    {
		      return 15;
	    }
	    string json = LicenseHelper.SerializeLicenseFormatted(info, true, ResourceStrings.GetString(-194187810));
	    // Encrypts the full, indented JSON to a recipient named after the key plus a resource
	    // suffix. An empty result means failure and returns 1. The output file is replaced if it
	    // exists.
	    string encrypted = this.fileStore.EncryptMessage(keyName, keyName + ResourceStrings.GetString(-194187835), json, true, true, out signature);
	    if (string.IsNullOrEmpty(encrypted))
	    {
		      this.ReportError(ResourceStrings.GetString(-194187789));
		      return 1;
	    }
	    File.WriteAllText(this.basePath + fileName, encrypted);
	    this.ReportInfo(ResourceStrings.GetString(-194188203) + fileName + ResourceStrings.GetString(-194188178));
	    return 0;
  }

  /// <summary>
  /// The key format is checked before any key pair is touched, so a bad key returns 1 with no side
  /// effects. With overwrite on, RegisterFile regenerates keyName's pair before encrypting.
  /// </summary>
  public int ActivateLicense(string keyName, string recipient, string fileName, string code, string label, string key)
  {
    if (!LicenseHelper.VerifyKey(key))
    {
      this.ReportError(ResourceStrings.GetString(-194188267));
      return 1;
    }
    byte[] signature;
    int result = this.RegisterFile(keyName);
    if (result != 0)
    {
      return result;
    }
    string json = LicenseHelper.CreateLicense(code, label, key);
    string encrypted = this.fileStore.EncryptMessage(keyName, recipient, json, true, true, out signature);
    if (string.IsNullOrEmpty(encrypted))
    {
      this.ReportError(ResourceStrings.GetString(-194188037));
      return 1;
    }
    File.WriteAllText(this.basePath + fileName, encrypted);
    this.ReportInfo(ResourceStrings.GetString(-194186405) + this.basePath + fileName + ResourceStrings.GetString(-194188178));
    return 0;
  }

  /// <summary>
  /// Returns 1 if the file is missing, 2 if decryption yields nothing, 3 if the JSON does not
  /// parse, and 4 if validation fails. A bad DeletedUtc year is only reported here and does not
  /// stop the import. ValidateLicense itself fails on that year, however.
  /// </summary>
  public int ImportLicense(string fileName, string keyName)
  {
    int result = 0;
    string signer = string.Empty;
    if (!File.Exists(this.basePath + fileName))
    {
      this.ReportError(ResourceStrings.GetString(-194186390) + this.basePath + fileName + ResourceStrings.GetString(-194186490));
      return 1;
    }
    string content = File.ReadAllText(this.basePath + fileName);
    string json = this.fileStore.DecryptMessage(keyName, content, out signer, true);
    if (string.IsNullOrEmpty(json))
    {
      this.ReportError(ResourceStrings.GetString(-194186286) + this.basePath + fileName + ResourceStrings.GetString(-194186241));
      return 2;
    }
    ReportInfo info = LicenseHelper.ReadLicense(json);
    if (info == null)
    {
      this.ReportError(ResourceStrings.GetString(-194186361));
      return 3;
    }
    if (!LicenseHelper.IsYearValid(info, new ConditionalMessageHandler(Report)))
    {
      this.ReportInfo(ResourceStrings.GetString(-194186326));
    }
    // The license dates and names are copied before validation, so these fields hold the license's
    // values even when the method returns 4.
    this.ExpiryUtc = LicenseHelper.GetWarnDate(info);
    this.CutoffUtc = LicenseHelper.GetEndDate(info);
    this.Licensee = LicenseHelper.GetLicensee(info);
    this.Product = LicenseHelper.GetProduct(info);
    this.Edition = info.Title;
    // keyName serves as the current code, so a license Code restriction is matched against the key
    // name.
    if (!LicenseHelper.ValidateWithCallback(info, keyName, new ConditionalMessageHandler(Report)))
    {
      this.ReportError(ResourceStrings.GetString(-194186639));
      return 4;
    }
    if (!LicenseHelper.IsActive(info, new ConditionalMessageHandler(Report)))
    {
      this.ReportInfo(ResourceStrings.GetString(-194186715) + LicenseHelper.GetWarnDate(info).ToString(ResourceStrings.GetString(-194186503)));
    }
    else
    {
      this.ReportInfo(ResourceStrings.GetString(-194186520) + LicenseHelper.GetWarnDate(info).ToString(ResourceStrings.GetString(-194186503)));
      // The day count is truncated toward zero; for example, 29.9 days gives 29, which takes the
      // under-30 branch.
      int remainingDays = (int)(LicenseHelper.GetWarnDate(info) - DateTime.Now.ToUniversalTime()).TotalDays;
      if (remainingDays < 30)
      {
        this.ReportInfo(ResourceStrings.GetString(-194186575) + remainingDays.ToString() + ResourceStrings.GetString(-194186918));
      }
      else
      {
        this.ReportInfo(ResourceStrings.GetString(-194186935) + remainingDays.ToString() + ResourceStrings.GetString(-194186909));
      }
    }
    this.ReportInfo(ResourceStrings.GetString(-194187006));
    return result;
  }

  public int WriteSignedFile(string keyName, string recipient, string fileName)
  {
	    byte[] signature;
	    string content = string.Empty;
	    // An existing output file is refused unless overwrite is on.
	    if (File.Exists(this.basePath + fileName) && !this.options.overwrite)
	    {
		      this.ReportError(ResourceStrings.GetString(-194186968) + this.basePath + fileName + ResourceStrings.GetString(-194186788));
		      return 1;
	    }
	    // A named template file under basePath takes priority. Without one, the provider's value
	    // is used, with a resource default. options.provider must be set.
	    string templateFile = this.options.provider.GetValue(ResourceStrings.GetString(-194186880), string.Empty);
	    if (!string.IsNullOrEmpty(templateFile))
	    {
		      if (!File.Exists(this.basePath + templateFile))
		      {
			        this.ReportError(ResourceStrings.GetString(-194186968) + this.basePath + templateFile + ResourceStrings.GetString(-194186831));
			        return 1;
		      }
		      content = File.ReadAllText(this.basePath + templateFile);
	    }
	    else
	    {
		      content = this.options.provider.GetValue(ResourceStrings.GetString(-194187188), ResourceStrings.GetString(-194187142));
	    }
	    content = this.fileStore.EncryptMessage(keyName, recipient, content, true, true, out signature);
	    File.WriteAllText(this.basePath + fileName, content);
	    return 0;
  }

  /// <summary>
  /// signer is a value parameter, so the signer that DecryptMessage writes stays inside this
  /// method. The decrypted text itself is sent out as an info message. A missing file is reported
  /// as info, and any exception while reading or decrypting as an error; both return 1.
  /// </summary>
  public int VerifyFileContents(string signer, string keyName, string fileName)
  {
    string content = string.Empty;
    if (!File.Exists(this.basePath + fileName))
    {
      string[] parts = new string[6];
      parts[0] = ResourceStrings.GetString(-194187156);
      parts[1] = keyName;
      parts[2] = ResourceStrings.GetString(-194187210);
      parts[3] = this.basePath;
      parts[4] = fileName;
      parts[5] = ResourceStrings.GetString(-194191234);
      this.ReportInfo(string.Concat(parts));
      return 1;
    }
    try
    {
      content = File.ReadAllText(this.basePath + fileName);
      this.ReportInfo(this.fileStore.DecryptMessage(keyName, content, out signer, true));
    }
    catch (Exception)
    {
      this.ReportError(ResourceStrings.GetString(-194187218) + keyName + ResourceStrings.GetString(-194187057));
      return 1;
    }
    return 0;
  }
}
