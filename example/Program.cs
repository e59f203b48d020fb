using Connection.FTP;

// Uploads the file named on the command line, shows the newest file of its kind, downloads and deletes it.
var localPath = args[0];
var config = new FtpConfig();
config.Load();

using var ftp = new Ftp(config);
var name = Path.GetFileName(localPath);
Console.WriteLine($"uploaded: {FtpExtension.UploadFile(ftp.Client, localPath, name)}");

var latest = ftp.Client.GetLatestFileByExtension(Path.GetExtension(name));
Console.WriteLine($"newest: {latest}, {FtpExtension.GetFileSize(ftp.Client, latest)} bytes");
Console.WriteLine($"downloaded: {FtpExtension.DownloadFile(ftp.Client, Path.Combine("downloads", name), latest)}");
Console.WriteLine($"deleted: {FtpExtension.DeleteFile(ftp.Client, latest)}");
