namespace ModFrameworkNs.Publish {
    /// <summary>
    /// A mod as the framework sees it: where it lies on disk, how it is addressed and its assets.
    /// </summary>
    public interface IMod {
        string          Folder      { get; }
        ModLocation     Location    { get; }
        IModAssetHolder AssetHolder { get; }
    }
}
