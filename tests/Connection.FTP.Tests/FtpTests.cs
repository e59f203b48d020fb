/*
 * Checks Ftp's setup, reconnect and keep-alive behavior against the shared local server, plus
 * FtpConfig loading and validation. Most tests take settings from server.Config so each works in
 * its own folder. Keep-alive tests watch the OnConnected, OnDisconnected and OnKeepAliveFailed
 * events and wait on them with timeouts.
 */
namespace Connection.FTP.Tests;

[Collection("ftp")]
public class FtpTests(FtpServerFixture server)
{
    [Fact]
    public void Load_ReadsConfigPath_AndShippedFileByDefault()
    {
        var path = Path.GetTempFileName();
        // The JSON omits RetryAttempts, so the 3 in the assert is the default left in place by
        // PopulateObject, which sets only the properties present in the file.
        File.WriteAllText(path, """{ "Host": "ftp.test", "Username": "u", "RemoteFolder": "/in", "ConnectTimeout": 9 }""");
        var config = new FtpConfig { ConfigPath = path };
        config.Load();
        Assert.Equal(("ftp.test", "u", "/in", 9, 3), (config.Host, config.Username, config.RemoteFolder, config.ConnectTimeout, config.RetryAttempts));

        var shipped = new FtpConfig { Host = "", Password = "", KeepAliveInterval = 0 };
        shipped.Load();
        Assert.Equal(("127.0.0.1", "123456", 5), (shipped.Host, shipped.Password, shipped.KeepAliveInterval));
    }

    [Fact]
    public void BlankHost_ThrowsBeforeConnecting()
    {
        // A whitespace-only host counts as blank, and both constructors reject it before
        // connecting, so no server is involved here.
        Assert.Throws<ArgumentException>(() => new FtpConfig { Host = " " }.Validate());
        Assert.Throws<ArgumentException>(() => new Ftp(new FtpConfig { Host = "" }));
        Assert.Throws<ArgumentException>(() => new Ftp("", "ftpuser", "123456"));
    }

    [Fact]
    public void NewFromConfig_IsConnectedInRemoteFolder()
    {
        using var ftp = new Ftp(server.Config("open"));
        Assert.True(ftp.Client.IsConnected);
        Assert.Equal("/open", ftp.Client.GetWorkingDirectory());
        Assert.True(FtpExtension.UploadFile(ftp.Client, Path.GetTempFileName(), "up.txt"));
        Assert.True(File.Exists(Path.Combine(server.Root, "open", "up.txt")));
    }

    [Fact]
    public void NewFromHost_IsConnected()
    {
        using var ftp = new Ftp("127.0.0.1", "ftpuser", "123456", 0);
        Assert.True(ftp.Client.IsConnected);
    }

    [Fact]
    public void Connect_KeepsLiveClient_ReopensClosedOne()
    {
        using var ftp = new Ftp(server.Config("connect"));
        var first = ftp.Client;
        // Connect returns the same client while it is still connected and builds a new one after
        // it drops, which Client then exposes.
        Assert.Same(first, ftp.Connect());
        first.Disconnect();
        var second = ftp.Connect();
        Assert.NotSame(first, second);
        Assert.True(second.IsConnected);
        Assert.Same(second, ftp.Client);
    }

    [Fact]
    public void KeepAlive_ReopensDroppedLinkInRemoteFolder_UntilStopped()
    {
        var config = server.Config("alive");
        config.KeepAliveInterval = 60;
        using var ftp = new Ftp(config);
        var disconnected = new ManualResetEventSlim();
        var connected = new ManualResetEventSlim();
        ftp.OnDisconnected += (_, _) => disconnected.Set();
        ftp.OnConnected += (_, _) => connected.Set();
        // Periods longer than one connect, so the timer's ticks don't overlap.
        ftp.UseKeepAlive(2);
        // Dropping the link by hand should make the timer reconnect into /alive, with
        // OnDisconnected already fired by the time OnConnected is.
        ftp.Client.Disconnect();
        Assert.True(connected.Wait(10000));
        Assert.True(disconnected.IsSet);
        Assert.True(ftp.Client.IsConnected);
        Assert.Equal("/alive", ftp.Client.GetWorkingDirectory());

        ftp.StopKeepAlive();
        ftp.Client.Disconnect();
        // Three seconds spans more than one 2-second period, so a still-running timer would have
        // reconnected by now.
        Thread.Sleep(3000);
        Assert.False(ftp.Client.IsConnected);
    }

    [Fact]
    public void KeepAlive_WrongPassword_RaisesKeepAliveFailed()
    {
        var config = server.Config("failed");
        // The constructor does not throw on the wrong password; the failed login is expected to
        // surface as OnKeepAliveFailed within 30 seconds of the 5-second timer.
        config.Password = "wrong";
        config.KeepAliveInterval = 5;
        using var ftp = new Ftp(config);
        var failed = new ManualResetEventSlim();
        ftp.OnKeepAliveFailed += (_, _) => failed.Set();
        Assert.True(failed.Wait(30000));
    }

    [Fact]
    public void Dispose_StopsTimerAndClosesLink()
    {
        var config = server.Config("dispose");
        config.KeepAliveInterval = 1;
        var ftp = new Ftp(config);
        var client = ftp.Client;
        ftp.Dispose();
        Assert.False(client.IsConnected);
        // Handlers are added after Dispose; with a 1-second interval, 1.5 seconds would cover a
        // tick if the timer still ran.
        var ticked = false;
        ftp.OnDisconnected += (_, _) => ticked = true;
        ftp.OnKeepAliveFailed += (_, _) => ticked = true;
        Thread.Sleep(1500);
        Assert.False(ticked);
    }

    [Fact]
    public void Create_And_TestConnection()
    {
        var config = server.Config("create");
        // Create returns a connected client that the caller disposes; TestConnection reports a
        // failed login as false rather than throwing.
        using var client = Ftp.Create(config);
        Assert.True(client.IsConnected);
        Assert.True(Ftp.TestConnection(config));
        config.Password = "wrong";
        Assert.False(Ftp.TestConnection(config));
    }
}
