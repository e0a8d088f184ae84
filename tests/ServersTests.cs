/*
 * Runs the game against local stub servers and checks what it does with their answers. The
 * constructor starts the game server and the service server on ports of their own. It also points
 * the named hosts at them through UNITY_HOSTS, and Dispose clears that variable and stops both
 * servers. Each test first writes the files the service server is to hand out, then runs the game
 * in one or more GamePlayer runs. Runs share a data path when the later one must see what the
 * earlier one saved. Checks then look at files on the device, the game's config state, or lines
 * the service server printed.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Xunit;

// The version service, the asset server and the tracker (stubs/ServiceServer) beside the game's server
// (stubs/GameServer, whose time tells the game it is online), started as the README says, each test
// with a config-package folder and an asset folder of its own.
public class ServersTests : IDisposable {
    /// <summary>
    /// The text the new package gives common.liveIsFull; finding or not finding it tells which
    /// package the running game has read.
    /// </summary>
    private const string NewText = "Lives full, from package 21001.";

    /// <summary>
    /// Folder of config packages the service server hands out; a file 21001.dat written here is
    /// served as /config/21001.dat.
    /// </summary>
    private readonly string _configs = GamePlayer.NewDataPath();
    private readonly string _assets = GamePlayer.NewDataPath();
    private readonly LocalServer _game = new LocalServer("GameServer.dll");
    private readonly LocalServer _services;

    public ServersTests() {
        _services = new LocalServer("ServiceServer.dll", _configs, _assets);
        // UNITY_HOSTS joins two Hosts lists with a comma: the time host goes to the game server,
        // the three service hosts to the service server. It is set before any GamePlayer run,
        // which is where it is read.
        Environment.SetEnvironmentVariable("UNITY_HOSTS", LocalServer.Hosts(_game.Port, "time-api.example") + ","
            + LocalServer.Hosts(_services.Port, "version.service.example", "abstatic.service.example", "track.gamesvc.example"));
    }

    public void Dispose() {
        // Cleared before the servers stop, so no later run resolves these hosts to ports that are
        // closed.
        Environment.SetEnvironmentVariable("UNITY_HOSTS", null);
        _game.Dispose();
        _services.Dispose();
    }

    // The player's config0.dat with its langConf entry given new JSON, or left out (null).
    private static byte[] Package(string langConf) {
        // Each record is a one-byte name length, the name, a four-byte length in BitConverter
        // order, then that many data bytes, so a record spans 5 + name length + data length. For
        // example, langConf with 100 data bytes takes 1 + 8 + 4 + 100 = 113 bytes.
        byte[] old = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Assets/StreamingAssets/config0.dat"));
        MemoryStream package = new MemoryStream();
        for (int pos = 0, end; pos < old.Length; pos = end) {
            int nameLength = old[pos];
            end = pos + 5 + nameLength + BitConverter.ToInt32(old, pos + 1 + nameLength);
            // Every record but langConf is copied byte for byte, in its old order.
            if (Encoding.UTF8.GetString(old, pos + 1, nameLength) != "langConf") {
                package.Write(old, pos, end - pos);
            }
        }
        if (langConf != null) {
            byte[] json = Encoding.UTF8.GetBytes(langConf);
            package.WriteByte(8);
            package.Write(Encoding.UTF8.GetBytes("langConf"));
            package.Write(BitConverter.GetBytes(json.Length + (json.Length + 31) / 32));
            for (int i = 0; i < json.Length; i += 32) {
                package.WriteByte((byte)(Math.Min(32, json.Length - i) - 1));
                package.Write(json, i, Math.Min(32, json.Length - i));
            }
        }
        return package.ToArray();
    }

    [Fact]
    public void ConfigUpdate_NewerPackageDownloadsAtOneStartAndIsReadAtTheNext() {
        File.WriteAllBytes(Path.Combine(_configs, "21001.dat"), Package("{\"langConf\": {\"common.liveIsFull\": {\"en\": \"" + NewText + "\"}}}"));
        string dataPath = GamePlayer.NewDataPath();
        // Both runs use one data path: the first only downloads the package, and the second must
        // find it on the device.
        GamePlayer.Run(DownloadPackage, dataPath);
        GamePlayer.Run(ReadPackage, dataPath);
    }

    private static void DownloadPackage() {
        GamePlayer.Launch();
        Assert.True(GamePlayer.RunUntil(() => File.Exists(Path.Combine(Application.persistentDataPath, "Config/21001.dat"))));
        // The download does not switch the running game: it stays on version 21000 and the old
        // text.
        Assert.Equal(21000, GameConfig.Instance.confVersion);
        Assert.NotEqual(NewText, LangConfig.Current.GetLangByKey("common.liveIsFull"));
    }

    private static void ReadPackage() {
        GamePlayer.Launch();
        Assert.Equal(21001, GameConfig.Instance.confVersion);
        Assert.Equal(NewText, LangConfig.Current.GetLangByKey("common.liveIsFull"));
    }

    [Fact]
    public void ConfigUpdate_PackageLackingAConfigIsRefused() {
        File.WriteAllBytes(Path.Combine(_configs, "21001.dat"), Package(null));
        GamePlayer.Run(RefusePackage);
        // The server did answer with 200, so the refusal comes from the game's check of the
        // package and not from the network.
        Assert.True(_services.Printed("GET /config/21001.dat -> 200"));
    }

    // The update's flag drops back once it fails, here on the package it refuses.
    private static void RefusePackage() {
        GamePlayer.Launch();
        Assert.True(GamePlayer.RunUntil(() => !(bool)GamePlayer.GetField(GameConfig.Instance, "_isUpdated")));
        // A refused package leaves no Config folder on the device.
        Assert.False(Directory.Exists(Path.Combine(Application.persistentDataPath, "Config")));
    }

    // The asset update (versions list, then its assets list) brings the device a bundle list naming a
    // bundle the device lacks; online, the missing bundles download.
    [Fact]
    public void MissingBundle_DownloadsFromAssetServerAndCountsOnDevice() {
        string folder = Path.Combine(_assets, "YOUR_APP_ID/production/Android");
        Directory.CreateDirectory(folder);
        byte[] bundle = Encoding.UTF8.GetBytes("garden bundle");
        // Served bundle files carry the MD5 of their content between name and extension, such as
        // garden.<md5>.ab.
        File.WriteAllBytes(Path.Combine(folder, "garden." + Md5(bundle) + ".ab"), bundle);
        byte[] bundles = Encoding.UTF8.GetBytes("{\"version\": 1, \"assets\": [" + Asset("garden.ab", bundle) + "]}");
        File.WriteAllBytes(Path.Combine(folder, "d-assets.json." + Md5(bundles) + ".txt"), bundles);
        // The update follows a chain: versions.json.txt names version 1, then 1assets.json.txt
        // lists d-assets.json.txt with its hash and size, and that file lists garden.ab.
        File.WriteAllText(Path.Combine(folder, "1assets.json.txt"), "{\"version\": 1, \"assets\": [" + Asset("d-assets.json.txt", bundles) + "]}");
        File.WriteAllText(Path.Combine(folder, "versions.json.txt"), "[{\"version\": 1, \"minAppVersion\": \"1.0.0\"}]");
        GamePlayer.Run(DownloadBundle);
    }

    private static string Md5(byte[] data) {
        // Lower-case hex of the 16-byte MD5, 32 characters.
        return Convert.ToHexStringLower(MD5.HashData(data));
    }

    private static string Asset(string name, byte[] data) {
        return "{\"name\": \"" + name + "\", \"hash\": \"" + Md5(data) + "\", \"size\": " + data.Length + "}";
    }

    private static void DownloadBundle() {
        GamePlayer.Start();
        Assert.True(GamePlayer.RunUntil(() => GameManager.Instance.isLaunched));
        // Right after launch the new list names garden.ab and it is reported missing; the next
        // wait passes once the download has stored it.
        Assert.True(AssetBundleManager.Instance.HasMissingAssets(true, "garden.ab"));
        Assert.True(GamePlayer.RunUntil(() => !AssetBundleManager.Instance.HasMissingAssets(true, "garden.ab")));
        Assert.Equal("garden bundle", File.ReadAllText(Path.Combine(Application.persistentDataPath, "Assets/Current/garden.ab")));
    }

    [Fact]
    public void Tracker_NewUsersInstallAndTaskPostsReachTracker() {
        // A single launch for a new user has to produce both the install and the task posts that
        // the tracker prints.
        GamePlayer.Run(GamePlayer.Launch);
        Assert.True(_services.Printed("\"action\":\"install\""));
        Assert.True(_services.Printed("\"action\":\"task\""));
    }
}
