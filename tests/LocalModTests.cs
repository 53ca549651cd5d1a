/*
 * Tests LocalMod's life on disk: NewMod followed by Save, the load round trip, loading a folder
 * without metadata, icon copying, and the one-per-channel list of channel ids. Each test runs in
 * its own temporary Root.
 */
using System.IO;
using Xunit;

namespace ModFrameworkNs.Tests {
    public class LocalModTests : TempFolderTest {
        [Fact]
        public void NewModWritesNothingUntilSave() {
            var mod = new LocalMod();
            // NewMod must not create the folder; only Save writes it, together with
            // modmetadata.json.
            mod.NewMod(5, this.Root);
            Assert.False(Directory.Exists(this.Root));

            mod.Save();
            Assert.True(File.Exists(Path.Combine(this.Root, "modmetadata.json")));
        }

        [Fact]
        public void LoadGivesBackWhatWasSaved() {
            var saved = new LocalMod();
            saved.NewMod(77, this.Root);
            saved.Metadata.ModVisibilityType = ModVisibilityType.Unlisted;
            saved.Metadata.AddChannelId(new ModChannelId(3, "w-1"));
            saved.Save();

            var loaded = new LocalMod();
            loaded.Load(this.Root);
            Assert.Equal(77ul, loaded.Metadata.UID);
            // "0.0.1" is not set in the test, so it is the version NewMod gives a new mod.
            Assert.Equal("0.0.1", loaded.Metadata.Version);
            Assert.Equal(ModVisibilityType.Unlisted, loaded.Metadata.ModVisibilityType);
            Assert.Equal(new[] {new ModChannelId(3, "w-1")}, loaded.Metadata.ChannelIds);
            // The location is rebuilt from the loaded metadata, so equal UIDs give equal
            // locations.
            Assert.Equal(saved.Location, loaded.Location);
            Assert.NotNull(loaded.AssetHolder);
        }

        [Fact]
        public void LoadWithoutMetadataLeavesModUnset() {
            Directory.CreateDirectory(this.Root);
            var mod = new LocalMod();
            mod.Load(this.Root);
            Assert.Null(mod.Metadata);
            Assert.Null(mod.AssetHolder);
            Assert.Equal(default, mod.Location);
        }

        [Fact]
        public void SetIconCopiesImageAndSkipsEmptyMissingOrOwnIcon() {
            var mod   = this.NewSavedMod();
            var image = Path.Combine(this.Root, "image.png");
            var icon  = Path.Combine(this.Root, "Icon.png");
            File.WriteAllText(image, "png");

            mod.SetIcon(image);
            Assert.Equal("png", File.ReadAllText(icon));

            // An empty path, a missing file and the icon's own path must each leave Icon.png as it
            // was.
            mod.SetIcon("");
            mod.SetIcon(Path.Combine(this.Root, "missing.png"));
            mod.SetIcon(icon);
            Assert.Equal("png", File.ReadAllText(icon));
        }

        [Fact]
        public void ChannelIdsKeepOneEntryPerChannel() {
            var mod = this.NewSavedMod();
            var ids = mod.Metadata;
            Assert.False(ids.TryGetChannelId(2, out _));

            ids.AddChannelId(new ModChannelId(2, "old"));
            // A second id on channel 2 replaces the first: the array ends with two entries, and
            // channel 2 holds "new".
            ids.AddChannelId(new ModChannelId(2, "new"));
            ids.AddChannelId(new ModChannelId(4, "other"));
            Assert.Equal(2, ids.ChannelIds.Length);
            Assert.True(ids.TryGetChannelId(2, out var found));
            Assert.Equal("new", found.UID);

            // Removal matches on the channel alone; the UID "any uid" differs and still removes
            // the entry.
            ids.RemoveChannelId(new ModChannelId(2, "any uid"));
            Assert.False(ids.TryGetChannelId(2, out _));
            ids.RemoveChannelId(4);
            Assert.Empty(ids.ChannelIds);
        }

        [Fact]
        public void ChannelIdNeedsChannelAndUidAndEqualsOnBoth() {
            Assert.True(new ModChannelId(1, "a").IsValid);
            // Channel 0 and an empty UID each make an id invalid.
            Assert.False(new ModChannelId(0, "a").IsValid);
            Assert.False(new ModChannelId(1, "").IsValid);
            Assert.Equal(new ModChannelId(1, "a"), new ModChannelId(1, "a"));
            Assert.NotEqual(new ModChannelId(1, "a"), new ModChannelId(1, "b"));
            Assert.NotEqual(new ModChannelId(1, "a"), new ModChannelId(2, "a"));
        }
    }
}
