/*
 * Builds one zip archive from a mix of files and directories. Each input path is checked when it
 * is reached. A file becomes a root entry under its own name, a directory adds every file beneath
 * it under a folder with the directory's name, and a path that is neither is skipped. A false
 * result can still leave an empty archive on disk.
 */
using System.IO;
using System.IO.Compression;

namespace ALROREN.Center.Comm
{
    /// <summary>
    /// zip 压缩
    /// </summary>
    public class ZipHelper
    {
        /// <summary>
        /// 把多个文件或目录压缩为一个 zip 文件 (已存在时覆盖)；文件放在包的根下，目录以其名为包内目录
        /// </summary>
        /// <param name="fileOrDirectoryPaths">文件或目录</param>
        /// <param name="zipFileName">zip 文件</param>
        /// <returns>有内容写入时为 true</returns>
        public bool ZipManyFilesOrDictorys(string[] fileOrDirectoryPaths, string zipFileName)
        {
            if (fileOrDirectoryPaths == null || fileOrDirectoryPaths.Length == 0)
            {
                return false;
            }
            // The old file must go first because ZipArchiveMode.Create fails on an existing file.
            if (File.Exists(zipFileName))
            {
                File.Delete(zipFileName);
            }
            int count = 0;
            using (ZipArchive zip = ZipFile.Open(zipFileName, ZipArchiveMode.Create))
            {
                foreach (string path in fileOrDirectoryPaths)
                {
                    if (File.Exists(path))
                    {
                        AddFile(zip, path, Path.GetFileName(path));
                        count++;
                    }
                    else if (Directory.Exists(path))
                    {
                        // Trimming the trailing separator makes "C:\logs\" give the folder name
                        // "logs" and not an empty string.
                        string root = Path.GetFileName(Path.TrimEndingDirectorySeparator(path));
                        foreach (string file in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
                        {
                            // Entry names use forward slashes, so C:\logs\sub\a.txt under C:\logs
                            // becomes logs/sub/a.txt.
                            AddFile(zip, file, root + "/" + Path.GetRelativePath(path, file).Replace('\\', '/'));
                            count++;
                        }
                    }
                }
            }
            return count > 0;
        }

        /// <summary>
        /// 写入一个文件; 以共享方式读取，正在写的日志文件也能压缩
        /// </summary>
        private static void AddFile(ZipArchive zip, string file, string entryName)
        {
            ZipArchiveEntry entry = zip.CreateEntry(entryName);
            entry.LastWriteTime = File.GetLastWriteTime(file);
            using (FileStream input = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            using (Stream output = entry.Open())
            {
                input.CopyTo(output);
            }
        }
    }
}
