using System.Text.RegularExpressions;
using Xunit;

public class StartTests
{
    [Fact]
    public void VersionActionPrintsTheAssemblyVersion()
    {
        var run = TestSupport.Run("-version");

        Assert.Equal(0, run.Code);
        Assert.Equal(typeof(Program).Assembly.GetName().Version.ToString(4), run.Output.Trim());
    }

    [Fact]
    public void HelpActionPrintsEveryUsageLine()
    {
        int[] usage = { -194184171, -194183975, -194184057, -194198715, -194198732, -194198559, -194198960,
            -194198943, -194198832, -194198906, -194199219, -194199234, -194199064, -194199111, -194199428,
            -194199509, -194199393, -194197696, -194197701, -194197530, -194197623, -194197894 };

        var run = TestSupport.Run("-h");

        Assert.Equal(0, run.Code);
        Assert.StartsWith(ResourceStrings.GetString(-194184080) + Program.GetVersion(), run.Output);
        Assert.Equal(26, run.Output.Split(Environment.NewLine, StringSplitOptions.None).Length - 1);
        foreach (int id in usage)
        {
            Assert.Contains(ResourceStrings.GetString(id), run.Output);
        }
        Assert.Equal(1, TestSupport.Run("-reg").Code);
    }

    [Fact]
    public void EveryIdTheSourcesReadHasAText()
    {
        var ids = Directory.GetFiles(Path.Combine(TestSupport.Root, "src"), "*.cs")
            .SelectMany(file => Regex.Matches(File.ReadAllText(file), @"GetString\((-?\d+)\)").Select(m => int.Parse(m.Groups[1].Value)))
            .Distinct().ToList();

        Assert.Equal(343, ids.Count);
        foreach (int id in ids)
        {
            Assert.NotNull(ResourceStrings.GetString(id));
        }
    }
}
