/*
 * Represents a mod authored locally, built either fresh through NewMod or from an existing folder
 * through Load. Both paths set up an asset holder and a location derived from the metadata UID.
 * Save writes the metadata into the folder, creating the folder first, and SetIcon copies an image
 * in as the folder's Icon.png.
 */
using System.IO;
using ModFrameworkNs.Publish;

namespace ModFrameworkNs {
    public sealed class LocalMod : ModBase<LocalModMetadata> {
        private ModLocation modLocation;
        private IModAssetHolder modAssetHolder;

        public override IModAssetHolder AssetHolder => modAssetHolder;
        public override ModLocation Location => this.modLocation;


        /// <summary>
        /// Starts a mod that has no files yet, with version 0.0.1 and the given UID; nothing is
        /// written to disk until Save.
        /// </summary>
        public void NewMod(ulong uid, string folder) {
            this.metadata = new LocalModMetadata {
                    UID     = uid,
                    Version = "0.0.1"
            };
            this.modAssetHolder = new ModAssetHolder(this);
            // Uses the same channel byte and UID as Load, so a new mod and a reloaded one get
            // matching locations.
            this.modLocation    = ModLocation.Create(1, this.metadata.UID);
            this.folder         = folder;
        }

        public override void Load(string folder) {
            base.Load(folder);
            // If the base load produced no metadata, the holder and location stay unset, since
            // both need the UID.
            if (this.metadata is null)
                return;
            this.modAssetHolder = new ModAssetHolder(this);
            this.modLocation    = ModLocation.Create(1, this.metadata.UID);
        }

        public void Save() {
            if (!Directory.Exists(this.folder))
                Directory.CreateDirectory(this.folder);
            this.metadata.Save(this.folder);
        }

        public void SetIcon(string iconPath) {
            if (string.IsNullOrEmpty(iconPath))
                return;
            if (!File.Exists(iconPath))
                return;
            // Skips the copy when the source already is the folder's Icon.png, because File.Copy
            // onto the same file throws.
            if (iconPath == "Icon.png" || Path.GetFullPath(iconPath) == Path.GetFullPath(Path.Combine(this.folder, "Icon.png")))
                return;
            File.Copy(iconPath, Path.Combine(this.folder, "Icon.png"), true);
            iconPath = Path.Combine(this.folder, "Icon.png");
            // Destroys the held icon and its texture and clears the field, so the previous image
            // is not kept in memory.
            if (this.icon) {
                UnityEngine.Object.DestroyImmediate(this.icon.texture, true);
                UnityEngine.Object.DestroyImmediate(this.icon, true);
                this.icon = null;
            }
        }
    }
}
