/*
 * Tests tools around the game: asset bundle lists, the cheat gate, SubRip subtitle parsing and the
 * small HTTP server. The bundle tests copy the game's Assets folder into the data path and rewrite
 * the packed asset lists there. They point UNITY_ASSETS_PATH at the copy and clear it in finally,
 * so later runs get the shipped assets back. The subtitle test calls the parser directly, outside
 * any GamePlayer run.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using QuabeRex;
using QuabeRex.Net;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ToolsTests {
    [Fact]
    public void AssetBundles_MissingBundleReportedMissing_DownloadFailsOffline() {
        GamePlayer.Run(MissingBundle);
    }

    // The game's asset lists name one bundle, the Garden area's, that isn't on the device.
    private static void MissingBundle() {
        string prefab = new AreaItem("Garden").UnlockResourcePath();
        // Lists one 2048-byte bundle and maps the Garden unlock prefab to it, so loading that
        // prefab needs the missing bundle.
        UseAssetLists("{\"name\": \"env_garden.ab\", \"size\": 2048, \"hash\": \"" + HelloMd5 + "\"}",
            "\"" + prefab + "\": \"env_garden.ab\"");
        // Standard error is captured to check at the end that neither the bundle manager nor the
        // downloader wrote to it, and it is restored in finally.
        TextWriter stderr = Console.Error;
        StringWriter log = new StringWriter();
        Console.SetError(log);
        try {
            bool started = false;
            int failed = 0;
            // The handlers record that a download of missing assets started and the code it failed
            // with.
            EventManager.RegisterEvent<bool>(AssetBundleManager.EVENT_DOWNLOAD_MISSING_ASSETS_START, onlyUser => started = true);
            EventManager.RegisterEvent<int>(AssetBundleManager.EVENT_DOWNLOAD_MISSING_ASSETS_FAILED, code => failed = code);
            GamePlayer.Start();
            // The loaded user marks its active areas' bundles for download.
            Assert.True(GamePlayer.RunUntil(() => SceneManager.GetSceneByName("MapScene").isLoaded && failed != 0));
            AssetBundleManager bundles = AssetBundleManager.Instance;
            Assert.True(started);
            // With no asset server for the download, it fails with the network error code and is
            // no longer marked as downloading.
            Assert.Equal(AssetBundleManager.ERROR_NETWORK, failed);
            Assert.False(bundles.isDownloadingMissingAssets);
            Assert.True(bundles.HasMissingAssets(false, prefab));
            // The missing byte total is the 2048 the list gives, and the prefab cannot load
            // without its bundle.
            Assert.Equal(2048, bundles.GetMissingAssetsBytesTotal(false));
            Assert.Null(bundles.LoadAsset<GameObject>(prefab));
            // Thirty more frames pass, so any late writes land in the captured log before it is
            // checked.
            GamePlayer.RunFrames(30);
        } finally {
            Console.SetError(stderr);
            Environment.SetEnvironmentVariable("UNITY_ASSETS_PATH", null);
        }
        Assert.DoesNotContain("AssetBundleManager", log.ToString());
        Assert.DoesNotContain("AssetDownloader", log.ToString());
    }

    [Fact]
    public void AssetBundles_BundleOnDeviceCountsOnlyWithItsHash() {
        GamePlayer.Run(BundlesOnDevice);
    }

    // A stale copy (hash differs from the list's) is deleted at start and reported missing.
    private static void BundlesOnDevice() {
        string current = Path.Combine(Application.persistentDataPath, "Assets", "Current");
        Directory.CreateDirectory(current);
        // Both files are five bytes long, but only env_garden.ab matches the hash the list gives
        // it.
        File.WriteAllText(Path.Combine(current, "env_garden.ab"), "hello");
        File.WriteAllText(Path.Combine(current, "env_gardenlock.ab"), "stale");
        UseAssetLists("{\"name\": \"env_garden.ab\", \"size\": 5, \"hash\": \"" + HelloMd5 + "\"}, "
            + "{\"name\": \"env_gardenlock.ab\", \"size\": 5, \"hash\": \"" + HelloMd5 + "\"}", "");
        try {
            GamePlayer.Start();
            Assert.True(GamePlayer.RunUntil(() => GameManager.Instance.isLaunched));
            Assert.False(AssetBundleManager.Instance.HasMissingAssets(true, "env_garden.ab"));
            Assert.True(AssetBundleManager.Instance.HasMissingAssets(true, "env_gardenlock.ab"));
            // Only the stale bundle's five bytes count as missing, and its file is gone from the
            // device.
            Assert.Equal(5, AssetBundleManager.Instance.GetMissingAssetsBytesTotal(false));
            Assert.True(File.Exists(Path.Combine(current, "env_garden.ab")));
            Assert.False(File.Exists(Path.Combine(current, "env_gardenlock.ab")));
        } finally {
            Environment.SetEnvironmentVariable("UNITY_ASSETS_PATH", null);
        }
    }

    private const string HelloMd5 = "5d41402abc4b2a76b9719d911017c592";

    // Points the game at a copy of its assets whose packed asset lists (StreamingAssets/AssetBundles)
    // hold the given assets and asset-to-bundle entries.
    private static void UseAssetLists(string assetEntries, string bundleOfAsset) {
        string assets = Path.Combine(Application.persistentDataPath, "GameAssets");
        CopyFolder(Path.Combine(AppContext.BaseDirectory, "Assets"), assets);
        // Both lists are written into the copied StreamingAssets/AssetBundles folder, named by the
        // current bundle policy plus a dash.
        string lists = Path.Combine(assets, "StreamingAssets", "AssetBundles", GameConfig.CurrABPolicy() + "-");
        File.WriteAllText(lists + AssetBundleManager.ASSETS_JSON_FILE_NAME, "{\"version\": 1, \"assets\": [" + assetEntries + "]}");
        File.WriteAllText(lists + AssetBundleManager.DEPENDENCIES_JSON_FILE_NAME,
            "{\"scenes\": {}, \"assets\": {" + bundleOfAsset + "}, \"bundles\": {}}");
        Environment.SetEnvironmentVariable("UNITY_ASSETS_PATH", assets);
    }

    /// <summary>
    /// Copies files and then subfolders depth first; File.Copy throws if a file already exists in
    /// the target.
    /// </summary>
    private static void CopyFolder(string from, string to) {
        Directory.CreateDirectory(to);
        foreach (string file in Directory.GetFiles(from)) {
            File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
        }
        foreach (string folder in Directory.GetDirectories(from)) {
            CopyFolder(folder, Path.Combine(to, Path.GetFileName(folder)));
        }
    }

    [Fact]
    public void Cheat_AuthorisationStaysRefused_PanelStaysHidden() {
        GamePlayer.Run(CheatRefused);
    }

    private static void CheatRefused() {
        GamePlayer.Launch();
        // Thirty frames pass before the checks, so a refusal that comes later than launch is still
        // seen.
        GamePlayer.RunFrames(30);
        Assert.False(MTCheat.Instance.Authorized);
        Assert.False(GameManager.Instance.IsCheat);
        Cheat cheat = Cheat.Current;
        // The cheat view is set to show, yet its object stays inactive, no panel exists and no
        // cheat.db is written.
        Assert.True(cheat.ShowView);
        Assert.False(cheat.gameObject.activeSelf);
        Assert.Null(UnityEngine.Object.FindObjectOfType<CheatPanel>());
        Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "cheat.db")));
    }

    [Fact]
    public void Subtitles_SubRipBlocksReadWithTheirTimes_LastOneToo() {
        // Two blocks with CRLF line ends; the last one ends without a blank line, and its two text
        // lines are kept joined by CRLF.
        Subtitle[] subtitles = SubRipParser.Parse("1\r\n00:00:00,500 --> 00:00:01,500\r\nDear friend,\r\n\r\n"
            + "2\r\n00:00:02,000 --> 00:00:03,000\r\nthe mansion\r\nis yours.\r\n");
        Assert.Equal(2, subtitles.Length);
        Assert.Equal("Dear friend,", subtitles[0].Text);
        Assert.Equal(TimeSpan.FromMilliseconds(500), subtitles[0].StartTime);
        Assert.Equal(TimeSpan.FromSeconds(1.5), subtitles[0].EndTime);
        Assert.Equal("the mansion\r\nis yours.", subtitles[1].Text);
        Assert.Equal(TimeSpan.FromSeconds(2), subtitles[1].StartTime);
    }

    [Fact]
    public void HttpServer_ServesPersistentDataOn127001() {
        GamePlayer.Run(ServeData);
    }

    // As CheatPanel's SIMPLE_HTTP_SERVER starts it (on a free port instead of 8888).
    private static void ServeData() {
        GamePlayer.Launch();
        string userDb = Path.Combine(Application.persistentDataPath, "user.db");
        // A free port from LocalServer.FreePort takes the place of 8888.
        int port = LocalServer.FreePort();

        SimpleHTTPServer server = new SimpleHTTPServer(Application.persistentDataPath, port, 1);
        Assert.True(server.Start());
        try {
            using (HttpClient client = new HttpClient()) {
                string url = "http://127.0.0.1:" + port + "/";
                // A file is served byte for byte, the root gives a listing with links, and a
                // missing file answers 404.
                Assert.Equal(File.ReadAllBytes(userDb), client.GetByteArrayAsync(url + "user.db").Result);
                Assert.Contains("<a href=\"user.db\">user.db</a>", client.GetStringAsync(url).Result);
                Assert.Equal(HttpStatusCode.NotFound, client.GetAsync(url + "none.db").Result.StatusCode);
            }
        } finally {
            // Stopped in finally, so a failed check does not leave the server running.
            server.Stop();
        }
    }
}
