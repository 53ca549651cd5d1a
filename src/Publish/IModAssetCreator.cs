namespace ModFrameworkNs.Publish {
    /// <summary>
    /// Loads the assets of one type, named by AssetType as in assetmetadata.json.
    /// </summary>
    public interface IModAssetCreator {
        string AssetType { get; }

        bool TryLoadFromFolder(IMod mod, string folder, out IModAsset modAsset);
    }

    /// <summary>
    /// A creator whose assets are TModAsset, so the typed lookups can find it.
    /// </summary>
    public interface IModAssetCreator<TModAsset> : IModAssetCreator where TModAsset : IModAsset { }
}
