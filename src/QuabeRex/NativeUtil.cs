using System;
using System.IO;
using UnityEngine;

namespace QuabeRex
{
    public static class NativeUtil
    {
        /// <summary>
        /// Free bytes on the disk that holds the persistent data folder, capped at int.MaxValue;
        /// 0 when the disk cannot be queried.
        /// </summary>
        public static int GetFreeDiskSpace()
        {
            try
            {
                DriveInfo drive = new DriveInfo(Path.GetFullPath(Application.persistentDataPath));
                return (int)Math.Min(drive.AvailableFreeSpace, int.MaxValue);
            }
            catch (Exception e)
            {
                MTDebug.LogError("NativeUtil.GetFreeDiskSpace: " + e.Message);
                return 0;
            }
        }
    }
}
