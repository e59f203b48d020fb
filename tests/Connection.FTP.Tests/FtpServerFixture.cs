using System.Diagnostics;
using System.Net.Sockets;

namespace Connection.FTP.Tests;

/// <summary>
/// Starts Debian's pyftpdlib on 127.0.0.1:21 over a temporary folder for all tests, and stops it at the end.
/// </summary>
public class FtpServerFixture : IDisposable
{
    private readonly Process _server;

    public string Root { get; } = Directory.CreateTempSubdirectory("ftp-root").FullName;

    public FtpServerFixture()
    {
        _server = Process.Start("/usr/bin/python3", $"-m pyftpdlib -i 127.0.0.1 -p 21 -u ftpuser -P 123456 -d {Root} -w");
        for (var i = 0; ; i++)
        {
            try
            {
                using var probe = new TcpClient("127.0.0.1", 21);
                return;
            }
            catch (SocketException) when (i < 50)
            {
                Thread.Sleep(100);
            }
        }
    }

    /// <summary>
    /// Settings for a server folder of the test's own, made if missing, with no keep-alive timer.
    /// </summary>
    public FtpConfig Config(string folder)
    {
        Directory.CreateDirectory(Path.Combine(Root, folder));
        return new() { RemoteFolder = "/" + folder, KeepAliveInterval = 0, RetryAttempts = 1 };
    }

    /// <summary>
    /// Writes a file straight into the server's folder with the given modified time.
    /// </summary>
    public void Put(string path, string text, int minutesAgo = 0)
    {
        var full = Path.Combine(Root, path);
        File.WriteAllText(full, text);
        File.SetLastWriteTimeUtc(full, DateTime.UtcNow.AddMinutes(-minutesAgo));
    }

    public void Dispose()
    {
        _server.Kill();
        _server.WaitForExit();
        Directory.Delete(Root, true);
    }
}

[CollectionDefinition("ftp")]
public class FtpCollection : ICollectionFixture<FtpServerFixture>
{
}
