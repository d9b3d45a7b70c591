/// <summary>
/// Settings that LicenseManager reads: the argument provider, the overwrite flag, tag, and notes.
/// </summary>
public sealed class ActivationOptions
{
  public CommandArgs provider;

  public bool overwrite;

  public bool silent;

  public string tag = string.Empty;

  public string notes = string.Empty;
}
