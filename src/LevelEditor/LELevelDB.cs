using System.Collections.Generic;
using System.IO;
using QuabeRex.Utils;
using UnityEngine;

namespace LevelEditor
{

    /// <summary>
    /// The editor's levels in a folder: levels/&lt;id&gt;.json holds the level JSON the game reads
    /// (a LevelConfig entry with its "seeds"), levels/&lt;id&gt;.meta the editor's notes on it
    /// and levels/&lt;id&gt;.png its snapshot; server/&lt;id&gt;.json keeps the copy last pushed or
    /// pulled. The meta's "md5" and "serverMd5" tell whether the level differs from that copy, and
    /// "lastTime" (Unix seconds) is when it was last pushed or pulled.
    /// </summary>
    public class LELevelDB
    {
        private string _rootPath;
        private string _levelsPath;
        private string _serverPath;

        public LELevelDB(string rootPath)
        {
            _rootPath = rootPath;
            _levelsPath = Path.Combine(rootPath, "levels");
            _serverPath = Path.Combine(rootPath, "server");
            Directory.CreateDirectory(_levelsPath);
            Directory.CreateDirectory(_serverPath);
        }

        /// <summary>
        /// The config version of the level set last pulled, -1 before any pull.
        /// </summary>
        public int version {
            get {
                int num;
                string text = FileUtil.ReadAllText(Path.Combine(_rootPath, "version.txt"), null);
                return text != null && int.TryParse(text, out num) ? num : -1;
            }
            set {
                FileUtil.SafeWriteAllText(Path.Combine(_rootPath, "version.txt"), value.ToString());
            }
        }

        public int[] GetAllLevelIds()
        {
            List<int> ids = new List<int>();
            foreach (string path in Directory.GetFiles(_levelsPath, "*.json"))
            {
                int id;
                if (int.TryParse(Path.GetFileNameWithoutExtension(path), out id))
                {
                    ids.Add(id);
                }
            }
            ids.Sort();
            return ids.ToArray();
        }

        public bool HasLevelData(int level)
        {
            return File.Exists(LevelPath(level));
        }

        public MTJSONObject ReadLevelData(int level)
        {
            return ReadJson(LevelPath(level));
        }

        public void WriteLevelData(int level, MTJSONObject levelData)
        {
            string text = levelData.ToString();
            FileUtil.SafeWriteAllText(LevelPath(level), text);

            MTJSONObject meta = ReadLevelMetaData(level);
            meta.Set("md5", MTSecurity.Md5Sum(text));
            WriteLevelMetaData(level, meta);
        }

        public MTJSONObject ReadServerLevelData(int level)
        {
            return ReadJson(Path.Combine(_serverPath, level + ".json"));
        }

        public void WriteServerLevelData(int level, MTJSONObject levelData)
        {
            string text = levelData.ToString();
            FileUtil.SafeWriteAllText(Path.Combine(_serverPath, level + ".json"), text);

            MTJSONObject meta = ReadLevelMetaData(level);
            meta.Set("serverMd5", MTSecurity.Md5Sum(text));
            meta.Set("lastTime", TimeUtil.GetUTCTimestamp());
            WriteLevelMetaData(level, meta);
        }

        /// <summary>
        /// Never null: a level without notes gets empty ones, and predefTags always has its first
        /// two entries, the level id and the author.
        /// </summary>
        public MTJSONObject ReadLevelMetaData(int level)
        {
            MTJSONObject meta = ReadJson(MetaPath(level)) ?? MTJSONObject.CreateDict();
            if (meta["currAuthor"] == null)
            {
                meta.Set("currAuthor", string.Empty);
            }
            if (meta["predefTags"] == null)
            {
                meta.Set("predefTags", level + "," + meta["currAuthor"].s);
            }
            if (meta["currUserTags"] == null)
            {
                meta.Set("currUserTags", string.Empty);
            }
            return meta;
        }

        public void WriteLevelMetaData(int level, MTJSONObject metaData)
        {
            FileUtil.SafeWriteAllText(MetaPath(level), metaData.ToString());
        }

        public Sprite ReadLevelSnapshot(int level)
        {
            byte[] bytes = FileUtil.SafeReadAllBytes(SnapshotPath(level));
            if (bytes == null)
            {
                return null;
            }
            Texture2D texture = new Texture2D(2, 2);
            texture.LoadImage(bytes);
            return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }

        public void WriteLevelSnapshot(int level, byte[] png)
        {
            if (png != null && png.Length > 0)
            {
                FileUtil.SafeWriteAllBytes(SnapshotPath(level), png);
            }
        }

        /// <summary>
        /// Removes the level and its notes and snapshot; a copy on the server stays.
        /// </summary>
        public void DeleteLevel(int level)
        {
            File.Delete(LevelPath(level));
            File.Delete(MetaPath(level));
            File.Delete(SnapshotPath(level));
        }

        private string LevelPath(int level)
        {
            return Path.Combine(_levelsPath, level + ".json");
        }

        private string MetaPath(int level)
        {
            return Path.Combine(_levelsPath, level + ".meta");
        }

        private string SnapshotPath(int level)
        {
            return Path.Combine(_levelsPath, level + ".png");
        }

        private static MTJSONObject ReadJson(string path)
        {
            string text = FileUtil.ReadAllText(path, null);
            return text != null ? MTJSON.Deserialize(text, true) : null;
        }
    }
}
