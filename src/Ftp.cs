using FluentFTP;

namespace Connection.FTP;

/// <summary>
/// Wraps one FtpClient built from an FtpConfig and optionally pings it on a timer so an idle link
/// stays open or is reopened after a drop.
/// </summary>
public class Ftp : IDisposable
{
    private readonly object _lock = new();

    private FtpClient _client;
    private System.Timers.Timer _timer;

    public FtpClient Client
    {
        get
        {
            // Only this getter takes the lock; Connect and the timer callback replace or use
            // _client without it.
            lock (_lock)
            {
                return _client;
            }
        }
    }

    private readonly FtpConfig _config;

    private bool _disposed;

    /// <summary>
    /// 当KeepAlive连接失败时触发的事件
    /// </summary>
    public event EventHandler OnKeepAliveFailed;

    /// <summary>
    /// 当成功连接到FTP服务器时触发的事件
    /// </summary>
    public event EventHandler OnConnected;

    /// <summary>
    /// 当与FTP服务器断开连接时触发的事件
    /// </summary>
    public event EventHandler OnDisconnected;

    /// <summary>
    /// 当FTP操作发生错误时触发的事件
    /// </summary>
    public event EventHandler OnError;

    public Ftp(FtpConfig config)
    {
        _config = config ?? throw new ArgumentNullException(nameof(config));
        // Fails fast on a blank Host before any network attempt is made.
        _config.Validate();
        _client = Connect();
        if (_config.KeepAliveInterval > 0)
        {
            UseKeepAlive(_config.KeepAliveInterval);
        }
    }

    /// <summary>
    /// Unlike the config constructor, this one starts the keep-alive timer even when
    /// keepAliveInterval is 0, in which case UseKeepAlive returns without creating it.
    /// </summary>
    public Ftp(string host, string username, string password, int keepAliveInterval = 5)
    {
        _config = new()
        {
            Host = host, Username = username, Password = password, KeepAliveInterval = keepAliveInterval
        };
        _config.Validate();
        _client = Connect();
        UseKeepAlive(keepAliveInterval);
    }

    /// <summary>
    /// 连接到FTP服务器并获取FtpClient实例。
    /// </summary>
    /// <returns>已连接的FtpClient实例。</returns>
    public FtpClient Connect()
    {
        // 如果已有连接且仍然有效，直接返回现有连接
        if (_client != null && _client.IsConnected)
        {
            return _client;
        }

        // Settings hold seconds while FluentFTP takes milliseconds, so 5 becomes 5000.
        var ftpConfig = new FluentFTP.FtpConfig
        {
            ConnectTimeout = _config.ConnectTimeout * 1000, RetryAttempts = _config.RetryAttempts
        };

        var client = new FtpClient(_config.Host, _config.Username, _config.Password, logger: null, config: ftpConfig);

        try
        {
            // Connects, then sets the working folder, so a relative remote path is resolved
            // against RemoteFolder.
            client.AutoConnect();
            client.SetWorkingDirectory(_config.RemoteFolder);
            OnConnected?.Invoke(this, EventArgs.Empty);
        }
        catch (Exception ex)
        {
            // A failed connect does not throw; the unconnected client is still stored and
            // returned, and the keep-alive timer retries it later.
            Console.WriteLine("连接FTP服务器失败: " + ex.Message);
            OnError?.Invoke(this, EventArgs.Empty);
        }

        _client?.Dispose();
        _client = client;

        return client;
    }

    /// <summary>
    /// Interval is in seconds. Calling again while a timer exists gives it the new period and
    /// restarts it.
    /// </summary>
    public void UseKeepAlive(int interval = 5)
    {
        if (_config != null)
            _config.KeepAliveInterval = interval;
        if (interval == 0)
            return;

        // 如果已有计时器，更新间隔后启动它
        if (_timer != null)
        {
            _timer.Interval = interval * 1000;
            _timer.Start();
            return;
        }

        // 初始化计时器
        _timer = new(interval * 1000);
        // Runs on a thread-pool thread; an exception raises OnKeepAliveFailed and is swallowed.
        _timer.Elapsed += (_, _) =>
        {
            try
            {
                // 仅在实际断开时才重新连接
                if (_client != null && !_client.IsConnected)
                {
                    OnDisconnected?.Invoke(this, EventArgs.Empty);
                    _client.AutoConnect();
                    _client.SetWorkingDirectory(_config.RemoteFolder);
                    OnConnected?.Invoke(this, EventArgs.Empty);
                    return;
                }

                // 保持连接有效
                _client.Execute("NOOP");
            }
            catch (Exception)
            {
                OnKeepAliveFailed?.Invoke(this, EventArgs.Empty);
            }
        };
        _timer.Start();
    }

    public void StopKeepAlive()
    {
        _timer?.Stop();
    }

    /// <summary>
    /// 释放资源
    /// </summary>
    public void Dispose()
    {
        _timer?.Stop();
        _timer?.Dispose();
        // Dispose checks no flag, so a second call reaches _client again after it has been
        // disposed.
        if (_client.IsConnected)
        {
            _client.Disconnect();
        }

        _client.Dispose();
    }

    /// <summary>
    /// Builds an independent client that is not tracked by any Ftp instance; the caller owns and
    /// must dispose it.
    /// </summary>
    public static FtpClient Create(FtpConfig config)
    {
        var ftpConfig = new FluentFTP.FtpConfig
        {
            ConnectTimeout = config.ConnectTimeout * 1000, RetryAttempts = config.RetryAttempts
        };

        var client = new FtpClient(config.Host, config.Username, config.Password, logger: null, config: ftpConfig);
        try
        {
            client.AutoConnect();
        }
        catch (Exception)
        {
            client.Dispose();
            throw;
        }

        return client;
    }

    public static bool TestConnection(FtpConfig config)
    {
        // Returns false when Create throws or AutoConnect returns without connecting.
        try
        {
            using var client = Create(config);
            var result = client.IsConnected;
            client.Disconnect();
            return result;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
