/*
 * Tests the asset holder of a saved LocalMod against real folders: scanning assetmetadata.json
 * files, loading through the registered TestAssetCreator, type queries, removal, and how Refresh
 * and Dispose release loaded assets. The creator is registered once for the class, and the
 * registry is static, which is why test parallelization is turned off.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ModFrameworkNs.Publish;
using Xunit;

namespace ModFrameworkNs.Tests {
    public class ModAssetHolderTests : TempFolderTest {
        static ModAssetHolderTests() {
            ModAssetCreatorFactory.Register(new TestAssetCreator());
        }

        [Fact]
        public void ListsAssetInfosAtAnyDepthAndSkipsBadFiles() {
            var mod = this.NewSavedMod();
            this.WriteAsset("a", AssetJson("g1", TestAsset.Type));
            // The nested folder checks that scanning reaches any depth. Its empty Type is still
            // listed, because IsValid requires only a Guid.
            this.WriteAsset("b/c/d", AssetJson("g2", ""));
            this.WriteAsset("empty", "");
            this.WriteAsset("no-guid", AssetJson("", TestAsset.Type));
            // "empty" and "broken" fail to parse and "no-guid" fails IsValid; none of the three
            // may appear among the infos.
            this.WriteAsset("broken", "not json");

            List<ModAssetInfo> infos = null;
            var log = ConsoleCapture.Capture(() => infos = mod.AssetHolder.GetAllAssetInfos().ToList());
            // The expected text is the exact warning the holder logs for an unreadable metadata
            // file.
            Assert.Contains("加载ModAssetInfo失败", log);
            Assert.Equal(new[] {"g1", "g2"}, infos.Select(i => i.Metadata.Description.Guid).OrderBy(g => g));
            Assert.Equal(Path.Combine(this.Root, "b/c/d"), infos.Single(i => i.Metadata.Description.Guid == "g2").Folder);
            var collected = new List<ModAssetInfo>();
            mod.AssetHolder.GetAllAssetInfo(collected);
            Assert.Equal(infos, collected);
            // Which info comes first is not fixed, so the test asks only that it is one of them.
            Assert.Contains(mod.AssetHolder.GetFirstModAssetInfo(), infos);

            Assert.True(mod.AssetHolder.HasAsset(TestAsset.Type));
            Assert.True(mod.AssetHolder.HasAsset<TestAsset>());
            Assert.False(mod.AssetHolder.HasAsset<UnknownAsset>());
            Assert.False(mod.AssetHolder.HasAsset("other"));
            // HasAssets is expected to be true when at least one listed type is present; "other"
            // is absent here.
            Assert.True(mod.AssetHolder.HasAssets("other", TestAsset.Type));
            // The empty type is not counted, even though g2 has an empty Type.
            Assert.False(mod.AssetHolder.HasAssets(new List<string> {""}));
        }

        [Fact]
        public void MissingModFolderHasNoAssets() {
            var mod = new LocalMod();
            // NewMod without Save leaves no folder, so scanning yields an empty list and a null
            // first info.
            mod.NewMod(1, this.Root);
            Assert.Empty(mod.AssetHolder.GetAllAssetInfos());
            Assert.Null(mod.AssetHolder.GetFirstModAssetInfo());
        }

        [Fact]
        public void LoadsTypedAssetsThroughRegisteredCreator() {
            var mod    = this.NewSavedMod();
            var folder = this.WriteAsset("a", AssetJson("g1", TestAsset.Type));
            this.WriteAsset("b", AssetJson("g2", "other"));
            var holder = mod.AssetHolder;

            // The "other" asset has no creator and is skipped. Both typed calls return the same
            // instance, so loaded assets are kept and reused.
            var asset = Assert.Single(holder.GetAllAssets<TestAsset>());
            Assert.Equal(folder, asset.Folder);
            Assert.Same(asset, Assert.Single(holder.GetAllAssets<TestAsset>(TestAsset.Type)));
            var collected = new List<TestAsset>();
            holder.GetAllAssets(collected);
            holder.GetAllAssets(TestAsset.Type, collected);
            // The collection overloads add rather than clear, so the same asset appears twice.
            Assert.Equal(new[] {asset, asset}, collected);

            var info = holder.GetAllAssetInfos().Single(i => i.Metadata.Description.Guid == "g1");
            Assert.Equal(folder, ((TestAsset)holder.GetAsset(info)).Folder);
        }

        [Fact]
        public void TypeWithoutCreatorLogsAndGivesNothing() {
            var mod = this.NewSavedMod();
            this.WriteAsset("b", AssetJson("g2", "other"));
            var info = mod.AssetHolder.GetFirstModAssetInfo();

            // With no creator for UnknownAsset, the typed call returns null rather than an empty
            // sequence. The string overload, by contrast, gives an empty one.
            Assert.Null(mod.AssetHolder.GetAllAssets<UnknownAsset>());
            IModAsset asset = null;
            var log = ConsoleCapture.Capture(() => asset = mod.AssetHolder.GetAsset(info));
            Assert.Null(asset);
            // The logged message ends with the missing type's name.
            Assert.Contains("没有指定的资源创建器 other", log);
            Assert.Empty(mod.AssetHolder.GetAllAssets<TestAsset>("other"));
        }

        [Fact]
        public void RemoveAssetDeletesItsFolder() {
            var mod    = this.NewSavedMod();
            var first  = this.WriteAsset("a", AssetJson("g1", TestAsset.Type));
            var second = this.WriteAsset("b", AssetJson("g2", "other"));
            var holder = mod.AssetHolder;

            var info = holder.GetAllAssetInfos().Single(i => i.Metadata.Description.Guid == "g2");
            // Removal works from an info and deletes the asset's folder; a second removal of the
            // same info returns false.
            Assert.True(holder.RemoveAsset(info));
            Assert.False(Directory.Exists(second));
            Assert.False(holder.RemoveAsset(info));

            var asset = holder.GetAllAssets<TestAsset>().Single();
            // A loaded asset can be removed the same way, and afterwards no infos remain.
            Assert.True(holder.RemoveAsset(asset));
            Assert.False(Directory.Exists(first));
            Assert.Empty(holder.GetAllAssetInfos());
        }

        [Fact]
        public void RefreshAndDisposeReleaseKeptAssetsAndScanAgain() {
            var mod    = this.NewSavedMod();
            this.WriteAsset("a", AssetJson("g1", TestAsset.Type));
            var holder = mod.AssetHolder;

            var asset = holder.GetAllAssets<TestAsset>().Single();
            this.WriteAsset("b", AssetJson("g2", TestAsset.Type));
            // Infos are kept from the first scan, so the newly written "b" stays unseen until
            // Refresh.
            Assert.Single(holder.GetAllAssetInfos());
            holder.Refresh();
            Assert.True(asset.Disposed);
            Assert.Equal(2, holder.GetAllAssets<TestAsset>().Count());

            var again = holder.GetAllAssets<TestAsset>().First();
            holder.Dispose();
            Assert.True(again.Disposed);
            // Dispose releases the loaded assets, but the holder still rescans: both infos are
            // found afterwards.
            Assert.Equal(2, holder.GetAllAssetInfos().Count());
        }
    }
}
