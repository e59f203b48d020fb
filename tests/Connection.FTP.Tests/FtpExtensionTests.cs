/*
 * Checks the static FtpExtension helpers and the client's listing methods against the shared local
 * server from FtpServerFixture. Each test opens an Ftp on its own server folder, seeds files
 * straight onto disk with Put, then checks the results over FTP. The modified times set through
 * Put decide the newest-first order the listing methods are expected to return.
 */
namespace Connection.FTP.Tests;

[Collection("ftp")]
public class FtpExtensionTests(FtpServerFixture server)
{
    [Fact]
    public void Upload_ReplacesRemoteFile_Download_MakesFolders()
    {
        using var ftp = new Ftp(server.Config("load"));
        // Seeding an existing remote file first lets the upload check show that old content is
        // replaced by the new bytes.
        server.Put("load/f.bin", "old content");
        var local = Path.GetTempFileName();
        File.WriteAllBytes(local, [1, 2, 3]);
        Assert.True(FtpExtension.UploadFile(ftp.Client, local, "f.bin"));
        Assert.Equal([1, 2, 3], File.ReadAllBytes(Path.Combine(server.Root, "load", "f.bin")));

        // A fresh GUID folder with a nested subfolder that doesn't exist yet shows DownloadFile
        // creating the local directories.
        var target = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "a", "f.bin");
        Assert.True(FtpExtension.DownloadFile(ftp.Client, target, "f.bin"));
        Assert.Equal([1, 2, 3], File.ReadAllBytes(target));

        // A missing local source is expected to throw FileNotFoundException rather than return
        // false.
        Assert.Throws<FileNotFoundException>(() => FtpExtension.UploadFile(ftp.Client, local + ".missing", "g.bin"));
    }

    [Fact]
    public void Delete_ChangesExistsAndSize()
    {
        using var ftp = new Ftp(server.Config("delete"));
        server.Put("delete/d.txt", "12345");
        Assert.True(FtpExtension.FileExists(ftp.Client, "d.txt"));
        Assert.Equal(5, FtpExtension.GetFileSize(ftp.Client, "d.txt"));
        Assert.True(FtpExtension.DeleteFile(ftp.Client, "d.txt"));
        Assert.False(FtpExtension.FileExists(ftp.Client, "d.txt"));
        // After deletion, size reports -1 and a second delete returns false, so these helpers
        // signal absence by value, not by exception.
        Assert.Equal(-1, FtpExtension.GetFileSize(ftp.Client, "d.txt"));
        Assert.False(FtpExtension.DeleteFile(ftp.Client, "d.txt"));
    }

    [Fact]
    public void Latest_OrdersByModifiedTime_ClampsCount()
    {
        using var ftp = new Ftp(server.Config("latest"));
        // By minutes ago, b.log at 10 is newest, c.txt at 20 next and a.txt at 30 oldest;
        // extensions play no part in this ordering.
        server.Put("latest/a.txt", "a", 30);
        server.Put("latest/b.log", "b", 10);
        server.Put("latest/c.txt", "c", 20);
        Assert.Equal("/latest/b.log", ftp.Client.GetLatestFile());
        Assert.Equal(["/latest/b.log", "/latest/c.txt"], ftp.Client.GetLatestNFile(2));
        // Asking for 10 of 3 files returns all 3 rather than throwing.
        Assert.Equal(3, ftp.Client.GetLatestNFile(10).Length);
    }

    [Fact]
    public void ByExtension_MatchesAnyCase_NewestFirst()
    {
        using var ftp = new Ftp(server.Config("extension"));
        server.Put("extension/a.txt", "a", 30);
        server.Put("extension/B.TXT", "b", 20);
        server.Put("extension/c.log", "c", 10);
        // B.TXT at 20 minutes ago is newer than a.txt at 30, so it leads the ordered results, and
        // c.log is left out.
        string[] both = ["/extension/B.TXT", "/extension/a.txt"];
        // Equivalent ignores order, so only membership is checked; the extension matches with or
        // without the dot and in any letter case.
        Assert.Equivalent(both, ftp.Client.GetFilesByExtension("txt"));
        Assert.Equivalent(both, ftp.Client.GetFilesByExtension(".TXT"));
        Assert.Equal("/extension/B.TXT", ftp.Client.GetLatestFileByExtension("txt"));
        Assert.Equal(both, ftp.Client.GetLatestNFilesByExtension(".txt", 5));
        Assert.Throws<ArgumentException>(() => ftp.Client.GetFilesByExtension(""));
        Assert.Throws<ArgumentException>(() => ftp.Client.GetLatestNFilesByExtension("", 1));
    }

    [Fact]
    public void Latest_NoMatchingFile_IsNull()
    {
        using var ftp = new Ftp(server.Config("empty"));
        // An empty folder gives null, and so does a folder whose files all have another extension.
        Assert.Null(ftp.Client.GetLatestFile());
        server.Put("empty/a.txt", "a");
        Assert.Null(ftp.Client.GetLatestFileByExtension(".log"));
    }
}
