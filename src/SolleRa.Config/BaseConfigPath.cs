namespace SolleRa.Config;

/// <summary>
/// Default settings files, under the program's own folder so they are found from any current directory.
/// </summary>
public static class BaseConfigPath
{
    public static string FtpConfigPath { get; } = Path.Combine(AppContext.BaseDirectory, "Config", "FtpConfig.json");
}
