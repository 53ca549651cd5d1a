using System;

namespace ModFrameworkNs.Publish {
    /// <summary>
    /// The content of an asset's assetmetadata.json.
    /// </summary>
    [Serializable]
    public class ModAssetBasicMetadata {
        public ModAssetDescription Description;

        /// <summary>
        /// An asset is keyed by its Guid, so one is required; an empty Type is allowed.
        /// </summary>
        public bool IsValid => !string.IsNullOrEmpty(this.Description.Guid);
    }

    [Serializable]
    public struct ModAssetDescription {
        public string Guid;
        public string Type;
    }
}
