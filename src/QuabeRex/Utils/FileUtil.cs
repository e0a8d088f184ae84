using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;

namespace QuabeRex.Utils
{
    /// <summary>
    /// File helpers. The Read and Write forms return null or false when the disk refuses; the Safe
    /// writes go through a temporary file that replaces the target only once fully written, so a
    /// crash mid-write leaves the old file intact, and the Safe reads give null for a missing or
    /// unreadable file.
    /// </summary>
    public static class FileUtil
    {
        /// <summary>
        /// UTF-8 without a byte order mark, used by default by the text reads and writes here.
        /// </summary>
        public static readonly UTF8Encoding utf8NoBOM = new UTF8Encoding(false);

        /// <summary>
        /// The temporary file sits beside the target, so the final move stays within one folder.
        /// </summary>
        private const string TEMP_SUFFIX = ".tmp";

        static FileUtil()
        {
            AppContext.SetSwitch("System.Runtime.Serialization.EnableUnsafeBinaryFormatterSerialization", true);
        }

        public static string ReadAllText(string path, Encoding encoding)
        {
            try
            {
                // A missing file gives null without a log; only exceptions are logged.
                if (!File.Exists(path))
                {
                    return null;
                }
                // A null encoding falls back to UTF-8 without a byte order mark.
                return File.ReadAllText(path, encoding ?? utf8NoBOM);
            }
            catch (Exception e)
            {
                MTDebug.LogError("FileUtil.ReadAllText: " + path + " " + e.Message);
                return null;
            }
        }

        public static bool WriteAllText(string path, string contents, Encoding encoding = null)
        {
            try
            {
                // Writes in place, unlike the Safe forms, which go through a temporary file.
                File.WriteAllText(path, contents, encoding ?? utf8NoBOM);
                return true;
            }
            catch (Exception e)
            {
                MTDebug.LogError("FileUtil.WriteAllText: " + path + " " + e.Message);
                return false;
            }
        }

        public static bool WriteAllBytes(string path, byte[] bytes)
        {
            try
            {
                File.WriteAllBytes(path, bytes);
                return true;
            }
            catch (Exception e)
            {
                MTDebug.LogError("FileUtil.WriteAllBytes: " + path + " " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Renames the file within its folder, replacing any file that already has the new name.
        /// </summary>
        public static bool RenameFile(string path, string newName)
        {
            try
            {
                string newPath = Path.Combine(Path.GetDirectoryName(path), newName);
                // Passing true replaces an existing file with the new name instead of failing.
                File.Move(path, newPath, true);
                return true;
            }
            catch (Exception e)
            {
                MTDebug.LogError("FileUtil.RenameFile: " + path + " " + e.Message);
                return false;
            }
        }

        public static byte[] SafeReadAllBytes(string path)
        {
            try
            {
                // A missing file gives null without a log.
                return File.Exists(path) ? File.ReadAllBytes(path) : null;
            }
            catch (Exception e)
            {
                MTDebug.LogError("FileUtil.SafeReadAllBytes: " + path + " " + e.Message);
                return null;
            }
        }

        public static bool SafeWriteAllBytes(string path, byte[] bytes)
        {
            return SafeWrite(path, delegate(string tempPath) { File.WriteAllBytes(tempPath, bytes); });
        }

        public static bool SafeWriteAllText(string path, string contents)
        {
            return SafeWrite(path, delegate(string tempPath) { File.WriteAllText(tempPath, contents, utf8NoBOM); });
        }

        public static bool SafeBinaryFormatterWrite(string path, object graph)
        {
            return SafeWrite(path, delegate(string tempPath)
            {
                // The using block closes the stream before SafeWrite moves the file; an open
                // handle would make the move fail.
                using (FileStream stream = File.Create(tempPath))
                {
                    new BinaryFormatter().Serialize(stream, graph);
                }
            });
        }

        /// <summary>
        /// Gives an empty list when the file is missing or does not hold a List of T.
        /// </summary>
        public static List<T> SafeBinartFormatterReadList<T>(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    using (FileStream stream = File.OpenRead(path))
                    {
                        // A file holding another type gives null from the cast and falls through
                        // to the empty list without a log.
                        List<T> list = new BinaryFormatter().Deserialize(stream) as List<T>;
                        if (list != null)
                        {
                            return list;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                MTDebug.LogError("FileUtil.SafeBinartFormatterReadList: " + path + " " + e.Message);
            }
            // Missing files, failed reads and wrong types all end here with a new empty list.
            return new List<T>();
        }

        private static bool SafeWrite(string path, Action<string> write)
        {
            // For example, save.dat is written as save.dat.tmp. A temporary file left by an
            // earlier crash is overwritten by the next write.
            string tempPath = path + TEMP_SUFFIX;
            try
            {
                write(tempPath);
                // The target is replaced only after write has returned, so it holds either the old
                // content or the complete new content.
                File.Move(tempPath, path, true);
                return true;
            }
            catch (Exception e)
            {
                MTDebug.LogError("FileUtil.SafeWrite: " + path + " " + e.Message);
                // On failure the temporary file is deleted, even when the write finished and only
                // the move failed; the target keeps its old content.
                if (File.Exists(tempPath))
                {
                    File.Delete(tempPath);
                }
                return false;
            }
        }
    }
}
