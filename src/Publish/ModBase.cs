using System;
using System.IO;
using UnityEngine;

namespace ModFrameworkNs.Publish {
    /// <summary>
    /// Base of a mod whose metadata is read from and saved to ModBasicMetadata.FileName in its
    /// folder.
    /// </summary>
    public abstract class ModBase<TMetadata> : IMod where TMetadata : ModBasicMetadata {
        protected TMetadata metadata;
        protected string    folder;
        protected Sprite    icon;

        public          TMetadata       Metadata => this.metadata;
        public          string          Folder   => this.folder;
        public abstract IModAssetHolder AssetHolder { get; }
        public abstract ModLocation     Location    { get; }

        /// <summary>
        /// A folder without a readable metadata file leaves the metadata null.
        /// </summary>
        public virtual void Load(string folder) {
            this.folder = folder;
            try {
                var json = File.ReadAllText(Path.Combine(folder, ModBasicMetadata.FileName));
                this.metadata = JsonUtility.FromJson<TMetadata>(json);
            } catch (Exception e) {
                Debug.LogWarning("Mod metadata not loaded from " + folder + ": " + e.Message);
                this.metadata = null;
            }
        }
    }
}
