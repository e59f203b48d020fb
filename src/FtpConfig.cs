using SolleRa.Config;
using SolleRa.Config.JSON;

namespace Connection.FTP;

/// <summary>
/// Connection settings loaded through BaseConfig from the path in ConfigPath.
/// </summary>
public class FtpConfig : BaseConfig
{
    /// <summary>
    /// Only Host is checked; timeouts, retries and intervals of zero or below pass through
    /// unchanged.
    /// </summary>
    public void Validate()
    {
        if (string.IsNullOrWhiteSpace(Host))
        {
            throw new ArgumentException("FTP host cannot be empty");
        }
    }

    public override string ConfigPath { get; set; } = BaseConfigPath.FtpConfigPath;

    #region config items

    /// <summary>
    /// FTP服务器
    /// </summary>
    public string Host { get; set; } = "127.0.0.1";

    /// <summary>
    /// FTP登录用户名
    /// </summary>
    public string Username { get; set; } = "ftpuser";

    /// <summary>
    /// FTP登录密码
    /// </summary>
    public string Password { get; set; } = "123456";

    /// <summary>
    /// FTP服务器上的文件夹
    /// </summary>
    public string RemoteFolder { get; set; } = "/";

    /// <summary>
    /// 连接超时时间，单位：秒
    /// </summary>
    public int ConnectTimeout { get; set; } = 5;

    /// <summary>
    /// 保持连接间隔时间，单位：秒
    /// </summary>
    public int KeepAliveInterval { get; set; } = 5;

    /// <summary>
    /// 重试次数
    /// </summary>
    public int RetryAttempts { get; set; } = 3;

    #endregion
}
