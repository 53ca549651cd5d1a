using System;

namespace ModFrameworkNs.Publish {
    /// <summary>
    /// An asset of a mod, made by its creator and then initialised from its folder.
    /// </summary>
    public interface IModAsset : IDisposable {
        ModAssetBasicMetadata Metadata { get; }

        void Init(IModAssetCreator modAssetCreator, IMod mod, string folder);
    }
}
