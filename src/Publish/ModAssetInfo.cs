namespace ModFrameworkNs.Publish {
    /// <summary>
    /// An asset found on disk but not loaded: its metadata, folder, mod and the creator of its type.
    /// </summary>
    public class ModAssetInfo : IModAsset {
        public ModAssetBasicMetadata Metadata { get; }
        public IModAssetCreator      Creator  { get; private set; }
        public IMod                  Mod      { get; private set; }
        public string                Folder   { get; private set; }

        public ModAssetInfo(ModAssetBasicMetadata metadata) {
            this.Metadata = metadata;
        }

        public void Init(IModAssetCreator modAssetCreator, IMod mod, string folder) {
            this.Creator = modAssetCreator;
            this.Mod     = mod;
            this.Folder  = folder;
        }

        public void Dispose() { }
    }
}
