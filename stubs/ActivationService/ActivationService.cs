// Stand-in for the activation service that the upload action posts to. The real service is a
// licence server that can't be had here, so this is not a rebuild of it: it listens on 127.0.0.1
// at the port its command line gives, reads each request whole, writes it to standard output, and
// always refuses it with 403 Forbidden.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

internal static class ActivationService
{
    private static int Main(string[] args)
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
        listener.Start();
        Console.WriteLine("listening on " + listener.LocalEndpoint);
        while (true)
        {
            using (TcpClient client = listener.AcceptTcpClient())
            {
                NetworkStream stream = client.GetStream();
                Console.WriteLine(ReadRequest(stream));
                byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 403 Forbidden\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                stream.Write(reply, 0, reply.Length);
            }
        }
    }

    /// <summary>
    /// Reads the head and then the body by its Content-Length, answering an expected 100-continue
    /// first.
    /// </summary>
    private static string ReadRequest(NetworkStream stream)
    {
        StringBuilder head = new StringBuilder();
        while (!head.ToString().EndsWith("\r\n\r\n"))
        {
            int next = stream.ReadByte();
            if (next < 0)
            {
                return head.ToString();
            }
            head.Append((char)next);
        }
        string headers = head.ToString().ToLowerInvariant();
        if (headers.Contains("expect: 100-continue"))
        {
            stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
        }
        MemoryStream body = new MemoryStream();
        int lengthAt = headers.IndexOf("content-length:");
        if (lengthAt >= 0)
        {
            int end = headers.IndexOf("\r\n", lengthAt);
            int length = int.Parse(headers.Substring(lengthAt + 15, end - lengthAt - 15).Trim());
            byte[] buffer = new byte[length];
            int read = 0;
            while (read < length)
            {
                int count = stream.Read(buffer, read, length - read);
                if (count == 0)
                {
                    break;
                }
                read += count;
            }
            body.Write(buffer, 0, read);
        }
        return head.ToString() + Encoding.UTF8.GetString(body.ToArray());
    }
}
