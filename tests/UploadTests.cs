using System.Collections.Specialized;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Xunit;

public class UploadTests
{
    [Fact]
    public void UploadToTheStandInServiceIsRefusedAsForbidden()
    {
        string dir = TestSupport.NewDir();
        TestSupport.Run("-reg", "-email", "buyer@example.com" + ResourceStrings.GetString(-194187835), "-wd", dir);
        TestSupport.Run("-export", "-email", "buyer@example.com", "-wd", dir);
        string request = Directory.GetFiles(dir, ResourceStrings.GetString(-194187952) + "*").Single();
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "ActivationService.dll") + " " + port);
        start.RedirectStandardOutput = true;
        using Process service = Process.Start(start);
        service.StandardOutput.ReadLine();
        NameValueCollection form = new NameValueCollection { { ResourceStrings.GetString(-194197242), ResourceStrings.GetString(-194197198) } };

        string reply = Program.UploadFile("http://127.0.0.1:" + port + "/", request, ResourceStrings.GetString(-194197046), ResourceStrings.GetString(-194197004), form, out HttpStatusCode status);

        service.Kill();
        string received = service.StandardOutput.ReadToEnd();
        Assert.Equal(string.Empty, reply);
        Assert.Equal(HttpStatusCode.Forbidden, status);
        Assert.Contains(File.ReadAllText(request), received);
        Assert.Contains(string.Format(ResourceStrings.GetString(-194197879), ResourceStrings.GetString(-194197242), ResourceStrings.GetString(-194197198)), received);
    }
}
