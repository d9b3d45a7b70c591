using System.Collections.Generic;
using Xunit;

/// <summary>The rules that the licence jobs rest on.</summary>
public class LicenseRuleTests
{
    private static string Name(int id) => ResourceStrings.GetString(id);

    [Fact]
    public void VerifyKeyRejectsTheDefaultAndMalformedKeys()
    {
        Assert.False(LicenseHelper.VerifyKey(new LicenseManager().ProductCode));
        Assert.False(LicenseHelper.VerifyKey("ABCD-EFGH"));
        Assert.False(LicenseHelper.VerifyKey("ABCD EFGH IJKL MNOP QRST"));
        Assert.False(LicenseHelper.VerifyKey("ABCD-EFGH-IJKL-MNOP-QRST-UVWX"));
    }

    [Fact]
    public void ImportLicenseGivesOneCodeForEachFailure()
    {
        string dir = TestSupport.NewDir();
        List<string> messages = new List<string>();
        LicenseManager manager = TestSupport.Manager(dir, messages, "owner@example.com", "other@example.com");
        ReportInfo expired = TestSupport.Licence("owner@example.com");
        expired.ArchivedUtc = DateTime.Now.ToUniversalTime().AddDays(-1);

        TestSupport.Seal(dir, "other@example.com", "other@example.com", LicenseHelper.SerializeLicenseFull(expired, true), "foreign");
        TestSupport.Seal(dir, "other@example.com", "owner@example.com", "<not a licence/>", "garbled");
        TestSupport.Seal(dir, "other@example.com", "owner@example.com", LicenseHelper.SerializeLicenseFull(expired, true), "expired");

        Assert.Equal(1, manager.ImportLicense("missing", "owner@example.com"));
        Assert.Equal(2, manager.ImportLicense("foreign", "owner@example.com"));
        Assert.Equal(3, manager.ImportLicense("garbled", "owner@example.com"));
        Assert.Equal(4, manager.ImportLicense("expired", "owner@example.com"));
        Assert.Equal("product one", manager.Product);
    }

    [Fact]
    public void ValidateLicenseChecksTheDateWindowAndTheYear()
    {
        DateTime now = DateTime.Now.ToUniversalTime();
        ReportInfo early = TestSupport.Licence("a@example.com");
        early.ModifiedUtc = now.AddDays(1);
        ReportInfo late = TestSupport.Licence("a@example.com");
        late.ArchivedUtc = now.AddMinutes(-1);
        ReportInfo oldYear = TestSupport.Licence("a@example.com");
        oldYear.DeletedUtc = new DateTime(2014, 12, 31);
        List<string> reported = new List<string>();

        Assert.True(LicenseHelper.ValidateLicense(TestSupport.Licence("a@example.com"), "a@example.com", string.Empty, null));
        Assert.False(LicenseHelper.ValidateLicense(early, "a@example.com", string.Empty, (e, m) => reported.Add(m)));
        Assert.False(LicenseHelper.ValidateLicense(late, "a@example.com", string.Empty, null));
        Assert.False(LicenseHelper.ValidateLicense(oldYear, "a@example.com", string.Empty, (e, m) => reported.Add(m)));
        Assert.Equal(new[] { Name(-194188636), Name(-194188944) }, reported);
    }

    private static bool Passes(string restriction, bool required, string value, Action<ReportInfo> change = null, int attempts = 0)
    {
        ReportInfo licence = TestSupport.Licence("a@example.com");
        licence.Items.Clear();
        licence.Attempts = attempts;
        LicenseHelper.SetRestriction(licence.Items, restriction, required, value);
        change?.Invoke(licence);
        return LicenseHelper.ValidateLicense(licence, "a@example.com", string.Empty, null);
    }

    [Fact]
    public void RequiredRestrictionsMatchTheirValueOrTheLicence()
    {
        string email = Name(-194188585);
        Assert.True(Passes(email, true, "a@example.com"));
        Assert.False(Passes(email, true, "b@example.com"));
        Assert.True(Passes(email, true, string.Empty));
        Assert.False(Passes(email, true, string.Empty, l => l.Code = "b@example.com"));
        Assert.True(Passes(email, true, "b@example.com", l => l.Code = string.Empty));
    }

    [Fact]
    public void OptionalMismatchesPassWithinTheAttempts()
    {
        string host = Name(-194188656);
        Assert.False(Passes(host, false, string.Empty, l => l.Subject = "elsewhere"));
        Assert.True(Passes(host, false, string.Empty, l => l.Subject = "elsewhere", attempts: 1));
        Assert.False(Passes(Name(-194188585), true, "b@example.com", attempts: 1));
    }

    [Fact]
    public void ClockOffsetRestrictionAllowsTwoHours()
    {
        ReportInfo here = new ReportInfo();
        LicenseHelper.FillSystemInfo(here, string.Empty);
        string offset = Name(-194188611);

        Assert.True(Passes(offset, true, (here.Revision + 2).ToString()));
        Assert.False(Passes(offset, true, (here.Revision + 3).ToString()));
        Assert.False(Passes(offset, false, string.Empty, l => l.Revision = here.Revision - 3));
        Assert.True(LicenseHelper.IsClockDrift(11, -12));
        Assert.False(LicenseHelper.IsClockDrift(0, 10));
    }

    [Fact]
    public void OneNameMatchesByContainmentAndCategoryComesFromTheLicence()
    {
        ReportInfo here = new ReportInfo();
        LicenseHelper.FillSystemInfo(here, string.Empty);
        string part = here.Phone.Substring(1, here.Phone.Length - 2).ToUpper();

        Assert.True(Passes(Name(-194188669), true, part));
        Assert.False(Passes(Name(-194188656), true, here.Subject.Substring(1)));
        Assert.True(Passes(Name(-194188739), false, string.Empty));
        Assert.False(Passes(Name(-194188739), false, string.Empty, l => l.Category = "server"));
    }

    [Fact]
    public void ParseRestrictionsReadsEachIndexUntilTheFirstMissingOne()
    {
        ReportInfo licence = TestSupport.Licence("a@example.com");
        LicenseHelper.SetRestriction(licence.Items, Name(-194188656), false, "host-a");
        LicenseHelper.SetRestriction(licence.Items, Name(-194188585), false, "dropped");

        ReportInfo read = LicenseHelper.ReadLicense(LicenseHelper.SerializeLicenseFormatted(licence, true, Name(-194187810)));

        Assert.Equal(2, read.Items.Count);
        Assert.Equal(Name(-194188656), read.Items[1].Name);
        Assert.False(read.Items[0].Required);
        Assert.Equal(string.Empty, read.Items[0].Value);
        Assert.Equal("host-a", read.Items[1].Value);
        Assert.Equal(string.Empty, read.Region);
        Assert.Equal(1, read.Attempts);
    }

    [Fact]
    public void JsonPathsSelectMembersArrayItemsAndRejectBrokenText()
    {
        JsonPathParser parser = new JsonPathParser();
        Assert.Equal(JsonPathParser.ParseResult.Success, parser.Parse("{\"a\": {\"b\": \"inner\"}, \"list\": [{\"name\": \"first\"}, {\"name\": \"second\"}], \"num\": 42}"));

        Assert.Equal("inner", parser.SelectFirst("a.b"));
        Assert.Equal("second", parser.SelectFirst("list[1].name"));
        Assert.Equal(42, parser.SelectIntOrDefault("num", 0));
        Assert.False(parser.Exists("a.c"));
        Assert.Equal(string.Empty, parser.SelectFirstOrEmpty("missing"));
        Assert.Equal(new List<string> { "b" }, parser.SelectValues("a"));

        Assert.Equal(JsonPathParser.ParseResult.Success, parser.Parse("{\"list\": [\"x\", \"y\"], \"after\": \"z\"}"));
        Assert.Equal("z", parser.SelectFirst("after"));
        Assert.Equal(JsonPathParser.NodeKind.String, parser.GetNodes()[4].Kind);
        JsonPathParser array = new JsonPathParser();
        Assert.Equal(JsonPathParser.ParseResult.Success, array.Parse("[{\"a\": \"x\"}, 2]"));
        Assert.Equal("x", array.SelectFirst("a"));

        Assert.Equal(JsonPathParser.ParseResult.JSON_ERROR_PART, new JsonPathParser().Parse("{\"a\": \"b\""));
        Assert.Equal(JsonPathParser.ParseResult.JSON_ERROR_PART, new JsonPathParser().Parse("{\"a\": \"b\\"));
        Assert.Equal(JsonPathParser.ParseResult.JSON_ERROR_INVAL, new JsonPathParser().Parse("{\"a\": @}"));
        Assert.Equal(JsonPathParser.ParseResult.JSON_ERROR_INVAL, new JsonPathParser().Parse("{\"a\": [1}"));
    }

    [Fact]
    public void Base32RoundTripsAndRejectsBadText()
    {
        byte[] data = { 0x00, 0xB4, 0xFF, 0x10, 0x7A, 0x01 };
        string text = TextEncoder.EncodeBase32(data);

        Assert.Equal(10, text.Length);
        Assert.Equal(data, TextEncoder.DecodeBase32(text.ToLowerInvariant()));
        Assert.Throws<ArgumentException>(() => TextEncoder.DecodeBase32("A"));
        Assert.Throws<ArgumentException>(() => TextEncoder.DecodeBase32("AB1C"));
    }

    [Fact]
    public void DecryptMessageFailsForTheWrongKeyAndABadSignature()
    {
        string dir = TestSupport.NewDir();
        List<string> errors = new List<string>();
        RsaKeyManager store = TestSupport.Store(dir);
        store.SetLogHandler((e, m) => errors.Add(m));
        store.GenerateKeyPair("one");
        store.GenerateKeyPair("two");
        string message = store.EncryptMessage("one", "two", "secret", true, true, out _);
        string otherSignature = store.EncryptMessage("two", "two", "secret", true, true, out _);
        string signature(string m) => m.Substring(m.LastIndexOf(Name(-194185433)));

        Assert.Equal("secret", store.DecryptMessage("two", message, out string sender, true));
        Assert.Equal("one", sender);
        Assert.Equal(string.Empty, store.DecryptMessage("one", message, out _, true));
        Assert.Equal(string.Empty, store.DecryptMessage("two", message.Replace(signature(message), signature(otherSignature)), out _, true));
        Assert.Contains(Name(-194185805), errors);

        int data = message.IndexOf(Name(-194185423)) + Name(-194185423).Length;
        string shortData = message.Substring(0, data) + "AAAA" + message.Substring(message.IndexOf(Name(-194185386), data));
        Assert.Equal(string.Empty, store.DecryptMessage("two", shortData, out _, true));
    }

    [Fact]
    public void BlockCipherNeedsTheSameKeyTableAndNumber()
    {
        BlockCipher encrypting = new BlockCipher();
        byte[] table = new byte[16];
        encrypting.GenerateKey(out byte[] key, out byte[] iv);
        encrypting.SetTable(table);
        encrypting.Encrypt(77621u, new byte[] { 1, 2, 3 }, out byte[] cipher);

        BlockCipher decrypting = new BlockCipher();
        decrypting.SetTable(table);
        decrypting.SetKey(key, iv);
        decrypting.Decrypt(77621u, cipher, out byte[] plain);
        Assert.Equal(new byte[] { 1, 2, 3 }, plain);

        decrypting.SetKey(new byte[16], iv);
        byte[] wrong = null;
        try
        {
            decrypting.Decrypt(77621u, cipher, out wrong);
        }
        catch (System.Security.Cryptography.CryptographicException)
        {
        }
        Assert.NotEqual(plain, wrong);
    }
}
