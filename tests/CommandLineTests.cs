using Xunit;

public class CommandLineTests
{
    [Fact]
    public void ParseReadsValuesSwitchesAndFlagWords()
    {
        CommandArgs args = ArgumentParser.Parse(new[] { "-Email=A@b.c", "--overwrite", "no", "-offset", "-5", "-quiet", "-next", "value" });

        Assert.Equal("A@b.c", args.GetValue("email", "unset"));
        Assert.Equal("-5", args.GetValue("offset", "unset"));
        Assert.Equal("value", args.GetValue("NEXT", "unset"));
        Assert.Equal("unset", args.GetValue("missing", "unset"));
        Assert.False(args.GetFlag("overwrite", true));
        Assert.True(args.GetFlag("quiet", false));
        Assert.True(args.GetFlag("next", true));
        Assert.False(args.GetFlag("missing", false));
        Assert.Equal("chosen", args.OverrideIfPresent("quiet", "current", "chosen"));
        Assert.Equal("current", args.OverrideIfPresent("missing", "current", "chosen"));
    }

    [Fact]
    public void EachParseStartsWithHelpAndVersionOff()
    {
        Assert.True(ArgumentParser.Parse(new[] { "-h" }).IsHelpRequested());
        Assert.True(ArgumentParser.Parse(new[] { "--version" }).IsVersionRequested());
        CommandArgs again = ArgumentParser.Parse(new[] { "-email", "a@b.c" });
        Assert.False(again.IsHelpRequested());
        Assert.False(again.IsVersionRequested());
    }
}
