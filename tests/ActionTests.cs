using System.Collections.Generic;
using Xunit;

/// <summary>One test a job of Program.Run, through the command line where it reaches the job.</summary>
public class ActionTests
{
    private static readonly string Suffix = ResourceStrings.GetString(-194187835);

    [Fact]
    public void RegisterCreatesThePairAndKeepsItUnlessOverwrite()
    {
        string dir = TestSupport.NewDir();

        Assert.Equal(0, TestSupport.Run("-action", "register", "-email", "User@Example.com", "-wd", dir).Code);
        string[] pair = Directory.GetFiles(dir, "user@example.com.*");
        Assert.Equal(2, pair.Length);
        string first = File.ReadAllText(pair[0]);

        Assert.Equal(0, TestSupport.Run("-reg", "-email", "user@example.com", "-wd", dir).Code);
        Assert.Equal(first, File.ReadAllText(pair[0]));

        Assert.Equal(0, TestSupport.Run("-reg", "-email", "user@example.com", "-wd", dir, "-overwrite").Code);
        Assert.NotEqual(first, File.ReadAllText(pair[0]));
    }

    [Fact]
    public void UnregisterDeletesThePairOnlyWithOverwrite()
    {
        string dir = TestSupport.NewDir();
        TestSupport.Run("-reg", "-email", "gone@example.com", "-wd", dir);

        var kept = TestSupport.Run("-unregister", "-email", "gone@example.com", "-wd", dir);
        Assert.Equal(0, kept.Code);
        Assert.Contains(ResourceStrings.GetString(-194187767), kept.Output);
        Assert.Equal(2, Directory.GetFiles(dir).Length);

        Assert.Equal(0, TestSupport.Run("-unregister", "-email", "gone@example.com", "-wd", dir, "-overwrite").Code);
        Assert.Empty(Directory.GetFiles(dir));
    }

    [Fact]
    public void ExportWritesTheRequestEncryptedForTheLicenceName()
    {
        string dir = TestSupport.NewDir();
        Assert.Equal(0, TestSupport.Run("-reg", "-email", "buyer@example.com" + Suffix, "-wd", dir).Code);

        Assert.Equal(0, TestSupport.Run("-export", "-email", "buyer@example.com", "-pass", "label", "-key", "KEY1-KEY2", "-wd", dir).Code);

        string request = Directory.GetFiles(dir, ResourceStrings.GetString(-194187952) + "*").Single();
        string json = TestSupport.Store(dir).DecryptMessage("buyer@example.com" + Suffix, File.ReadAllText(request), out string sender, true);
        ReportInfo info = LicenseHelper.ReadLicense(json);
        Assert.Equal("buyer@example.com", sender);
        Assert.Equal("KEY1-KEY2", info.Reference);
        Assert.Equal(Program.GetVersion(), info.City);
        Assert.Equal(MachineProfile.GetHardwareId().ToLower(), info.Summary);
    }

    [Fact]
    public void ActivateRefusesAnUnverifiedKeyAndItsFileIsTheSignedLicence()
    {
        string dir = TestSupport.NewDir();
        List<string> messages = new List<string>();
        LicenseManager manager = TestSupport.Manager(dir, messages, "buyer@example.com", "buyer@example.com" + Suffix);

        Assert.Equal(1, manager.ActivateLicense("buyer@example.com", "buyer@example.com" + Suffix, "act.txt", "buyer@example.com", "label", manager.ProductCode));
        Assert.False(File.Exists(dir + "act.txt"));
        Assert.Equal(5, TestSupport.Run("-act", "-email", "buyer@example.com", "-wd", dir).Code);

        // What ActivateLicense writes once the key is verified.
        string json = LicenseHelper.CreateLicense("buyer@example.com", "label", "KEY1-KEY2");
        string file = TestSupport.Seal(dir, "buyer@example.com", "buyer@example.com" + Suffix, json, "act.txt");
        ReportInfo info = LicenseHelper.ReadLicenseLenient(TestSupport.Store(dir).DecryptMessage("buyer@example.com" + Suffix, File.ReadAllText(file), out string sender, true));
        Assert.Equal("buyer@example.com", sender);
        Assert.Equal("buyer@example.com", info.Code);
        Assert.Equal("label", info.Label);
        Assert.Equal("KEY1-KEY2", info.Reference);
    }

    [Fact]
    public void ImportReportsAValidLicenceAndTakesItsFields()
    {
        string dir = TestSupport.NewDir();
        List<string> messages = new List<string>();
        LicenseManager manager = TestSupport.Manager(dir, messages, "owner@example.com", "vendor");
        ReportInfo licence = TestSupport.Licence("owner@example.com");
        string fileName = manager.AppendExtension("owner@example.com");
        TestSupport.Seal(dir, "vendor", "owner@example.com", LicenseHelper.SerializeLicenseFull(licence, true), fileName);

        Assert.Equal(0, manager.ImportLicense(fileName, "owner@example.com"));

        string format = ResourceStrings.GetString(-194186503);
        Assert.Contains(ResourceStrings.GetString(-194186520) + licence.ExpiresUtc.ToString(format), messages);
        Assert.Contains(messages, message => message.StartsWith(ResourceStrings.GetString(-194186935) + "99") || message.StartsWith(ResourceStrings.GetString(-194186935) + "100"));
        Assert.Equal("owner@example.com", manager.Licensee);
        Assert.Equal("product one", manager.Product);
        Assert.Equal("edition two", manager.Edition);
        Assert.Equal(licence.ExpiresUtc.ToString(format), manager.ExpiryUtc.ToString(format));
        Assert.Equal(licence.ArchivedUtc.ToString(format), manager.CutoffUtc.ToString(format));
        Assert.Equal(5, TestSupport.Run("-import", "-email", "owner@example.com", "-wd", dir, "-key", "ABCD-EFGH-IJKL-MNOP-QRST").Code);
    }

    [Fact]
    public void SealWritesAFileThatUnsealReadsBack()
    {
        string dir = TestSupport.NewDir();
        TestSupport.Run("-reg", "-email", "writer@example.com", "-wd", dir);

        Assert.Equal(0, TestSupport.Run("-seal", "-email", "writer@example.com", "-txt", "inline words", "-wd", dir).Code);
        Assert.DoesNotContain("inline words", File.ReadAllText(Directory.GetFiles(dir, "*.txt").Single()));
        Assert.Contains("inline words", TestSupport.Run("-unseal", "-email", "writer@example.com", "-wd", dir).Output);
        Assert.Equal(1, TestSupport.Run("-seal", "-email", "writer@example.com", "-txt", "again", "-wd", dir).Code);

        File.WriteAllText(dir + "template.txt", "template words");
        Assert.Equal(0, TestSupport.Run("-seal", "-email", "writer@example.com", "-template", "template.txt", "-file", "other.txt", "-wd", dir).Code);
        Assert.Contains("template words", TestSupport.Run("-unseal", "-email", "writer@example.com", "-file", "other.txt", "-wd", dir).Output);
        Assert.Equal(1, TestSupport.Run("-unseal", "-email", "stranger@example.com", "-wd", dir).Code);
    }

    [Fact]
    public void SharedOptionsNameTheUserAndPlaceTheFiles()
    {
        string dir = TestSupport.NewDir();
        Directory.CreateDirectory(dir + "base");

        Assert.Equal(0, TestSupport.Run("-reg", "-mail", "Second@Example.com", "-wd", dir).Code);
        Assert.Equal(2, Directory.GetFiles(dir, "second@example.com.*").Length);
        Assert.Equal(0, TestSupport.Run("-reg", "-email", "based@example.com", "-wd", dir, "-bp", "base").Code);
        Assert.Equal(2, Directory.GetFiles(dir + "base", "based@example.com.*").Length);
    }

    [Fact]
    public void SharedOptionsStopARunWithTheirExitCodes()
    {
        string dir = TestSupport.NewDir();

        Assert.Equal(1, TestSupport.Run("-reg", "-email", "a@example.com", "-wd", dir + "missing").Code);
        Assert.Equal(6, TestSupport.Run("-import", "-email", "a@example.com", "-wd", dir, "-key", "@nokey.txt").Code);
        Assert.Equal(1, TestSupport.Run("-reg", "-wd", dir).Code);
        var unknown = TestSupport.Run("-action", "juggle", "-email", "a@example.com", "-wd", dir);
        Assert.Equal(1, unknown.Code);
        Assert.Contains("juggle", unknown.Output);
        Assert.Equal(5, TestSupport.Run("-upload", "-email", "a@example.com", "-wd", dir).Code);
        Assert.Empty(Directory.GetFiles(dir));
    }
}
