/*
 * Shared helpers for the tests. TempFolderTest gives each test instance its own temporary root and
 * deletes it when xUnit disposes the instance. It also offers shortcuts for a saved mod and for
 * asset folders with their JSON. ConsoleCapture collects everything written to standard output and
 * error while an action runs, and TestAsset with its creator is a minimal asset type tests can
 * inspect.
 */
using System;
using System.IO;
using ModFrameworkNs.Publish;
using Xunit;

// The asset creator registry and the console are shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ModFrameworkNs.Tests {
    /// <summary>
    /// Gives each test a temporary folder of its own, deleted afterwards.
    /// </summary>
    public abstract class TempFolderTest : IDisposable {
        /// <summary>
        /// The path is only named, not created, so tests can check that Save is what creates it.
        /// </summary>
        protected readonly string Root = Path.Combine(Path.GetTempPath(), "modfw-" + Guid.NewGuid().ToString("N"));

        protected LocalMod NewSavedMod(ulong uid = 1) {
            var mod = new LocalMod();
            mod.NewMod(uid, this.Root);
            mod.Save();
            return mod;
        }

        protected string WriteAsset(string relativeFolder, string json) {
            var folder = Path.Combine(this.Root, relativeFolder);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "assetmetadata.json"), json);
            return folder;
        }

        /// <summary>
        /// The doubled braces are literal braces in the interpolated string. An empty guid produces
        /// metadata that fails IsValid.
        /// </summary>
        protected static string AssetJson(string guid, string type) {
            return $"{{\"Description\":{{\"Guid\":\"{guid}\",\"Type\":\"{type}\"}}}}";
        }

        public void Dispose() {
            // The check is needed because some tests never create Root.
            if (Directory.Exists(this.Root))
                Directory.Delete(this.Root, true);
        }
    }

    public static class ConsoleCapture {
        public static string Capture(Action action) {
            var writer = new StringWriter();
            var (output, error) = (Console.Out, Console.Error);
            Console.SetOut(writer);
            // Error goes to the same writer as Out, so warnings and errors land in one string in
            // write order.
            Console.SetError(writer);
            try {
                action();
            } finally {
                Console.SetOut(output);
                Console.SetError(error);
            }
            return writer.ToString();
        }
    }

    public class TestAsset : IModAsset {
        public const string Type = "test-asset";

        public ModAssetBasicMetadata Metadata { get; set; }
        public string                Folder;
        /// <summary>
        /// The Refresh and Dispose tests read this flag to see that the holder released the asset.
        /// </summary>
        public bool                  Disposed;

        public void Init(IModAssetCreator modAssetCreator, IMod mod, string folder) {
            this.Folder = folder;
        }

        public void Dispose() {
            this.Disposed = true;
        }
    }

    public class TestAssetCreator : IModAssetCreator<TestAsset> {
        public string AssetType => TestAsset.Type;

        public bool TryLoadFromFolder(IMod mod, string folder, out IModAsset modAsset) {
            var json = File.ReadAllText(Path.Combine(folder, "assetmetadata.json"));
            modAsset = new TestAsset {Metadata = UnityEngine.JsonUtility.FromJson<ModAssetBasicMetadata>(json)};
            // Always returns true; a missing assetmetadata.json throws from ReadAllText instead.
            return true;
        }
    }

    /// <summary>
    /// An asset type that no creator is registered for.
    /// </summary>
    public class UnknownAsset : TestAsset { }
}
