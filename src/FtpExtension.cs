using FluentFTP;

namespace Connection.FTP;

public static class FtpExtension
{
    /// <summary>
    ///     下载文件
    /// </summary>
    /// <param name="client"></param>
    /// <param name="localPath">本地路径</param>
    /// <param name="remotePath">远程路径</param>
    public static bool DownloadFile(this FtpClient client, string localPath, string remotePath)
    {
        // GetDirectoryName returns empty for a bare file name, so then nothing is created and the
        // current directory is used.
        var directory = Path.GetDirectoryName(localPath);
        if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
        {
            Directory.CreateDirectory(directory);
        }

        return client.DownloadFile(localPath , remotePath) == FtpStatus.Success;
    }

    /// <summary>
    ///     获取文件夹下最新的文件
    /// </summary>
    /// <param name="client"></param>
    /// <returns></returns>
    public static string GetLatestFile(this FtpClient client)
    {
        // Returns null when the folder holds no files, because the helper then returns an empty
        // array.
        return GetLatestNFile(client, 1).FirstOrDefault();
    }

    /// <summary>
    ///     获取文件夹下最新的文件
    /// </summary>
    /// <param name="client"></param>
    /// <param name="count"></param>
    /// <returns></returns>
    public static string[] GetLatestNFile(this FtpClient client, int count)
    {
        // Lists the client's current working directory only, not subfolders; directories and links
        // are dropped.
        var fileListing = client.GetListing()
                                .Where(i => i.Type == FtpObjectType.File)
                                .ToArray();

        if (fileListing.Length == 0)
        {
            return Array.Empty<string>();
        }

        // Clamps count so a request for 10 with 3 files returns 3. A count of zero or below
        // returns an empty array.
        if (fileListing.Length < count)
        {
            count = fileListing.Length;
        }

        // Newest first: the comparison is reversed, so y precedes x when y is later.
        Array.Sort(fileListing, (x, y) => y.Modified.CompareTo(x.Modified));

        return fileListing.Take(count)
                          .Select(i => i.FullName)
                          .ToArray();
    }

    /// <summary>
    ///     获取文件夹下指定后缀的所有文件
    /// </summary>
    /// <param name="client"></param>
    /// <param name="extension">文件后缀，例如 ".txt"</param>
    /// <returns>文件路径数组</returns>
    public static string[] GetFilesByExtension(this FtpClient client, string extension)
    {
        if (string.IsNullOrEmpty(extension))
        {
            throw new ArgumentException("Extension cannot be null or empty.");
        }

        // Both "txt" and ".txt" are accepted and matched case-insensitively, so ".TXT" files are
        // included.
        if (!extension.StartsWith("."))
        {
            extension = "." + extension;
        }

        return client.GetListing()
                     .Where(i => i.Type == FtpObjectType.File && i.Name.EndsWith(extension, StringComparison.OrdinalIgnoreCase))
                     .Select(i => i.FullName)
                     .ToArray();
    }
    
    /// <summary>
    ///     获取文件夹下最新的指定后缀的文件
    /// </summary>
    /// <param name="client"></param>
    /// <param name="extension">文件后缀，例如 ".txt"</param>
    /// <returns></returns>
    public static string GetLatestFileByExtension(this FtpClient client, string extension)
    {
        // Returns null when no file has the extension, since the empty result has no first
        // element.
        return GetLatestNFilesByExtension(client, extension, 1).FirstOrDefault();
    }

    /// <summary>
    ///     获取文件夹下最新的N个指定后缀的文件
    /// </summary>
    /// <param name="client"></param>
    /// <param name="extension">文件后缀，例如 ".txt"</param>
    /// <param name="count">文件数量</param>
    /// <returns></returns>
    public static string[] GetLatestNFilesByExtension(this FtpClient client, string extension, int count)
    {
        if (string.IsNullOrEmpty(extension))
        {
            throw new ArgumentException("Extension cannot be null or empty.");
        }

        if (!extension.StartsWith("."))
        {
            extension = "." + extension;
        }
        // 获取所有文件，并筛选出指定后缀的文件
        var fileListing = client.GetListing()
                                .Where(i => i.Type == FtpObjectType.File && i.Name.EndsWith(extension, StringComparison.OrdinalIgnoreCase))
                                .ToArray();

        if (fileListing.Length == 0)
        {
            return Array.Empty<string>();
        }

        // Same clamping as GetLatestNFile: asking for more files than match returns all of them.
        if (fileListing.Length < count)
        {
            count = fileListing.Length;
        }

        // 按修改时间降序排序
        Array.Sort(fileListing, (x, y) => y.Modified.CompareTo(x.Modified));

        // 返回最新的N个文件路径
        return fileListing.Take(count)
                          .Select(i => i.FullName)
                          .ToArray();
    }

    /// <summary>
    ///     检查文件是否存在
    /// </summary>
    /// <param name="client"></param>
    /// <param name="remotePath"></param>
    /// <returns></returns>
    public static bool FileExists(this FtpClient client, string remotePath)
    {
        // Instance methods take precedence over extension methods, so this call binds to
        // FtpClient.FileExists rather than recursing into itself.
        return client.FileExists(remotePath);
    }

    /// <summary>
    ///     上传文件到FTP服务器
    /// </summary>
    /// <param name="client"></param>
    /// <param name="localPath">本地文件路径</param>
    /// <param name="remotePath">FTP服务器上的文件路径</param>
    /// <returns>上传是否成功</returns>
    public static bool UploadFile(this FtpClient client, string localPath, string remotePath)
    {
        // Checks locally first so a missing source throws instead of returning false.
        if (!File.Exists(localPath))
        {
            throw new FileNotFoundException("Local file does not exist.", localPath);
        }

        // An existing remote file is replaced without a prompt.
        return client.UploadFile(localPath, remotePath,FtpRemoteExists.Overwrite) == FtpStatus.Success;
    }

    /// <summary>
    ///     删除FTP服务器上的文件
    /// </summary>
    /// <param name="client"></param>
    /// <param name="remotePath">FTP服务器上的文件路径</param>
    /// <returns>删除是否成功</returns>
    public static bool DeleteFile(this FtpClient client, string remotePath)
    {
        // The existence check and the delete are two separate server calls, so a file removed in
        // between makes DeleteFile throw instead of returning false.
        if (!client.FileExists(remotePath))
        {
            return false;
        }

        client.DeleteFile(remotePath);
        return true;
    }

    /// <summary>
    ///     获取FTP服务器上文件的大小
    /// </summary>
    /// <param name="client"></param>
    /// <param name="remotePath">FTP服务器上的文件路径</param>
    /// <returns>文件大小（字节），如果文件不存在则返回-1</returns>
    public static long GetFileSize(this FtpClient client, string remotePath)
    {
        // Returns -1 for a missing file, so -1 is never a valid size here.
        if (!client.FileExists(remotePath))
        {
            return -1;
        }

        return client.GetFileSize(remotePath);
    }
}
