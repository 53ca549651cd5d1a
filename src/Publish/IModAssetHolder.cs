/*
 * Declares what a mod offers for its assets: listing the asset infos found on disk, loading typed
 * assets through the registered creators, checking for asset types, removing assets and
 * rescanning. Overloads that take an ICollection add to the caller's collection, and the others
 * return a sequence. Each typed lookup exists both with and without an explicit asset type string.
 */
using System;
using System.Collections.Generic;

namespace ModFrameworkNs.Publish {
    /// <summary>
    /// A mod's assets: their metadata found on disk, and the assets loaded through the creators.
    /// </summary>
    public interface IModAssetHolder : IDisposable {
        ModAssetInfo GetFirstModAssetInfo();
        void GetAllAssetInfo(ICollection<ModAssetInfo> assetInfos);
        IEnumerable<ModAssetInfo> GetAllAssetInfos();
        /// <summary>
        /// The new() constraint applies to every typed overload, even when a creator builds the
        /// asset itself.
        /// </summary>
        void GetAllAssets<TModAsset>(ICollection<TModAsset> modAssets) where TModAsset : IModAsset, new();
        void GetAllAssets<TModAsset>(string assetType, ICollection<TModAsset> modAssets) where TModAsset : IModAsset, new();
        IEnumerable<TModAsset> GetAllAssets<TModAsset>() where TModAsset : IModAsset, new();
        IEnumerable<T> GetAllAssets<T>(string assetType) where T : IModAsset, new();
        IModAsset GetAsset(ModAssetInfo modAssetInfo);
        /// <summary>
        /// Here the caller supplies the creator, so no registry lookup by type takes place.
        /// </summary>
        bool TryGetAssetByFolder(IMod mod, string modAssetFolder, IModAssetCreator modAssetCreator, out IModAsset modAsset);
        bool HasAsset(string assetType);
        bool HasAsset<TModAsset>() where TModAsset : IModAsset, new();
        bool HasAssets(IList<string> assetTypes);
        bool HasAssets(params string[] assetTypes);
        bool RemoveAsset(IModAsset modAsset);
        void Refresh();
    }
}
