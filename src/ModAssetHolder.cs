/*
 * Finds, loads and caches the assets inside one mod's folder. On first need, every
 * assetmetadata.json beneath the folder is read into an asset info, tied to a creator chosen by
 * its type string and kept in a list; the folder is not scanned again until Refresh or Dispose
 * clears that list. Assets are built by a creator from an info's folder, and the typed queries
 * keep them in a dictionary by Guid so repeat calls return the same object, while GetAsset builds
 * a new one each call. RemoveAsset deletes an asset's folder from disk, and Refresh and Dispose
 * dispose every cached asset and info.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ModFrameworkNs.Publish;
using UnityEngine;

namespace ModFrameworkNs {
    public partial class ModAssetHolder : IModAssetHolder {
        /// <summary>
        /// The owning mod; its Folder is scanned, and it is passed to creators and to each asset's
        /// Init.
        /// </summary>
        private readonly IMod mod;

        public ModAssetHolder(IMod mod) {
            this.mod = mod;
        }

        /// <summary>
        /// Loaded assets keyed by Guid; null until the first typed load and again after Refresh or
        /// Dispose.
        /// </summary>
        private Dictionary<string, Info> modAssetDict;
        /// <summary>
        /// Null means not scanned yet; every query calls InitModAssetInfos first to fill it.
        /// </summary>
        private List<ModAssetInfo>       modAssetInfos;

        /// <summary>
        /// A missing folder gives an empty list, which still counts as scanned, so later calls do
        /// not look again.
        /// </summary>
        private void InitModAssetInfos() {
            if (this.modAssetInfos != null)
                return;
            if (Directory.Exists(this.mod.Folder)) {
                // The search is recursive, so nested assets are found, and each asset's folder is
                // the directory holding its metadata file.
                var metadataFiles = Directory.GetFiles(this.mod.Folder, "assetmetadata.json",
                    SearchOption.AllDirectories);
                this.modAssetInfos = new List<ModAssetInfo>(metadataFiles.Length);
                foreach (var metadataFile in metadataFiles) {
                    // Any failure for one file, such as unreadable text or bad JSON, is logged and
                    // that file skipped, so one broken asset does not stop the scan.
                    try {
                        if (!this.TryGetAssetInfo(metadataFile, out var assetInfo))
                            continue;
                        // The lookup result is not checked, so an info whose type has no
                        // registered creator is still kept in the list.
                        ModAssetCreatorFactory.TryGetModAssetCreator(assetInfo.Metadata.Description.Type,
                            out var modAssetCreator);
                        assetInfo.Init(modAssetCreator, this.mod, Path.GetDirectoryName(metadataFile));
                        this.modAssetInfos.Add(assetInfo);
                    } catch (Exception e) {
                        Debug.LogError("加载ModAssetInfo失败：" + e.Message);
                    }
                }
            } else {
                this.modAssetInfos = new List<ModAssetInfo>(0);
            }
        }

        /// <summary>
        /// Gives false for an empty file or for metadata whose IsValid is false; the info starts
        /// with metadata only, and its creator and folder are set afterwards by Init.
        /// </summary>
        private bool TryGetAssetInfo(string metadataFilePath, out ModAssetInfo assetInfo) {
            assetInfo = null;
            var json = File.ReadAllText(metadataFilePath);
            if (string.IsNullOrEmpty(json))
                return false;
            var meta = JsonUtility.FromJson<ModAssetBasicMetadata>(json);
            if (meta is not {IsValid: true}) return false;
            assetInfo = new ModAssetInfo(meta);
            return true;
        }

        /// <summary>
        /// Returns null when the mod has no assets; otherwise the first one found in the scan.
        /// </summary>
        public ModAssetInfo GetFirstModAssetInfo() {
            this.InitModAssetInfos();
            if (this.modAssetInfos.Count > 0)
                return this.modAssetInfos[0];
            return null;
        }

        /// <summary>
        /// Appends to the caller's collection without clearing it first.
        /// </summary>
        public void GetAllAssetInfo(ICollection<ModAssetInfo> assetInfos) {
            this.InitModAssetInfos();
            foreach (var modAssetInfo in this.modAssetInfos) {
                assetInfos.Add(modAssetInfo);
            }
        }

        /// <summary>
        /// Being an iterator, the scan runs on the first MoveNext rather than at the call.
        /// </summary>
        public IEnumerable<ModAssetInfo> GetAllAssetInfos() {
            this.InitModAssetInfos();
            foreach (var modAsset in this.modAssetInfos) {
                yield return modAsset;
            }
        }

        /// <summary>
        /// Looks up the type string registered for TModAsset and delegates; when none is registered
        /// the collection is left untouched and nothing is logged.
        /// </summary>
        public void GetAllAssets<TModAsset>(ICollection<TModAsset> modAssets) where
            TModAsset : IModAsset, new() {
            if (ModAssetCreatorFactory.TryGetModAssetCreatorByAsset<TModAsset>(out var modAssetCreator))
                this.GetAllAssets(modAssetCreator.AssetType, modAssets);
        }

        public void GetAllAssets<TModAsset>(string assetType, ICollection<TModAsset> modAssets) where
            TModAsset : IModAsset, new() {
            // Only infos whose type string matches exactly are loaded, each through the Guid
            // cache, so repeat calls add the same objects.
            if (!ModAssetCreatorFactory.TryGetModAssetCreator<TModAsset>(assetType, out var modAssetCreator)) {
                Debug.LogError("没有指定的资源创建器 " + assetType);
                return;
            }
            this.InitModAssetInfos();
            foreach (var modAssetInfo in this.modAssetInfos) {
                if (modAssetInfo.Metadata.Description.Type != assetType)
                    continue;
                if (this.TryGetAssetByInfo(this.mod, modAssetInfo, modAssetCreator, out var asset)) {
                    modAssets.Add(asset);
                }
            }
        }

        /// <summary>
        /// Returns null, not an empty sequence, when no creator is registered for TModAsset, so
        /// callers must check before enumerating.
        /// </summary>
        public IEnumerable<TModAsset> GetAllAssets<TModAsset>() where TModAsset : IModAsset, new() {
            if (!ModAssetCreatorFactory.TryGetModAssetCreatorByAsset<TModAsset>(out var modAssetCreator)) 
                return null;
            return this.GetAllAssets<TModAsset>(modAssetCreator.AssetType);
        }

        /// <summary>
        /// Being an iterator, the creator lookup, its error log and the scan all happen only once
        /// enumeration starts.
        /// </summary>
        public IEnumerable<T> GetAllAssets<T>(string assetType) where T : IModAsset, new() {
            if (!ModAssetCreatorFactory.TryGetModAssetCreator<T>(assetType, out var modAssetCreator)) {
                Debug.LogError("没有指定的资源创建器 " + assetType);
                yield break;
            }
            this.InitModAssetInfos();
            foreach (var modAssetInfo in this.modAssetInfos) {
                if (modAssetInfo.Metadata.Description.Type != assetType)
                    continue;
                if (this.TryGetAssetByInfo(this.mod, modAssetInfo, modAssetCreator, out var modAsset)) {
                    yield return modAsset;
                }
            }
        }

        /// <summary>
        /// Builds a new asset on every call without using the Guid cache, so the result is not
        /// tracked by RemoveAsset, Refresh or Dispose.
        /// </summary>
        public IModAsset GetAsset(ModAssetInfo modAssetInfo) {
            var modAssetType = modAssetInfo.Metadata.Description.Type;
            if (!ModAssetCreatorFactory.TryGetModAssetCreator(modAssetType, out var modAssetCreator)) {
                Debug.LogError("没有指定的资源创建器 " + modAssetType);
                return null;
            }
            if (this.TryGetAssetByFolder(this.mod, modAssetInfo.Folder, modAssetCreator, out var asset)) {
                return asset;
            }
            return null;
        }

        /// <summary>
        /// Returns false only when the creator cannot load from the folder; once it has loaded,
        /// true is returned even if the asset's Init throws, and that error is only logged.
        /// </summary>
        public bool TryGetAssetByFolder(IMod mod, string modAssetFolder, IModAssetCreator modAssetCreator,
            out IModAsset modAsset) {
            if (!modAssetCreator.TryLoadFromFolder(mod, modAssetFolder, out modAsset))
                return false;
            try {
                modAsset.Init(modAssetCreator, mod, modAssetFolder);
            } catch (Exception e) {
                Debug.LogError(string.Format("加载资源失败：{0} ，{1}", modAssetFolder, e));
                return true;
            }
            return true;
        }

        /// <summary>
        /// Keeps a loaded asset by Guid with its info, so a second call gives back the same asset and
        /// RemoveAsset, Refresh and Dispose find it.
        /// </summary>
        private bool TryGetAssetByInfo<TModAsset>(IMod mod, ModAssetInfo modAssetInfo,
            IModAssetCreator<TModAsset> modAssetCreator, out TModAsset modAsset) where TModAsset : IModAsset {
            // Created on the first typed load, and again after Refresh or Dispose have set it to
            // null.
            this.modAssetDict ??= new Dictionary<string, Info>();
            var guid = modAssetInfo.Metadata.Description.Guid;
            // A cached entry is reused only when it is of the requested type; otherwise the asset
            // is loaded anew and replaces the entry for that Guid.
            if (this.modAssetDict.TryGetValue(guid, out var info) && info.ModAsset is TModAsset kept) {
                modAsset = kept;
                return true;
            }
            if (!this.TryGetAssetByFolder(mod, modAssetInfo.Folder, modAssetCreator, out var asset)) {
                modAsset = default;
                return false;
            }
            this.modAssetDict[guid] = new Info {ModAsset = asset, ModAssetInfo = modAssetInfo};
            modAsset                = (TModAsset)asset;
            return true;
        }

        /// <summary>
        /// Checks type strings of the scanned infos only; no asset is loaded.
        /// </summary>
        public bool HasAsset(string assetType) {
            this.InitModAssetInfos();
            foreach (var modAssetInfo in this.modAssetInfos) {
                if (modAssetInfo.Metadata.Description.Type == assetType)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Gives false when no creator is registered for TModAsset, even if infos of a matching
        /// type exist.
        /// </summary>
        public bool HasAsset<TModAsset>() where TModAsset : IModAsset, new() {
            if (!ModAssetCreatorFactory.TryGetModAssetCreatorByAsset<TModAsset>(out var modAssetCreator)) 
                return false;
            return this.HasAsset(modAssetCreator.AssetType);
        }

        /// <summary>
        /// Static scratch set shared by every holder and refilled at the start of each HasAssets
        /// call.
        /// </summary>
        private static readonly HashSet<string> checkAssetTypes = new();

        /// <summary>
        /// True once any scanned info's type is in the list; infos with an empty type never match,
        /// and an empty list gives false.
        /// </summary>
        public bool HasAssets(IList<string> assetTypes) {
            this.InitModAssetInfos();
            checkAssetTypes.Clear();
            for (var i = 0; i < assetTypes.Count; i++) {
                checkAssetTypes.Add(assetTypes[i]);
            }
            foreach (var modAssetInfo in this.modAssetInfos) {
                var modAssetType = modAssetInfo.Metadata.Description.Type;
                if (!string.IsNullOrEmpty(modAssetType)) {
                    if (checkAssetTypes.Contains(modAssetType))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same check for a params array; calling HasAssets() with no arguments gives false.
        /// </summary>
        public bool HasAssets(params string[] assetTypes) {
            this.InitModAssetInfos();
            checkAssetTypes.Clear();
            for (int i = 0; i < assetTypes.Length; i++) {
                checkAssetTypes.Add(assetTypes[i]);
            }
            foreach (var modAssetInfo in this.modAssetInfos) {
                var modAssetType = modAssetInfo.Metadata.Description.Type;
                if (!string.IsNullOrEmpty(modAssetType)) {
                    if (checkAssetTypes.Contains(modAssetType))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// When given an info, it is removed from the list and its folder deleted; false if it was
        /// not listed or the folder is already gone.
        /// </summary>
        public bool RemoveAsset(IModAsset modAsset) {
            if (modAsset is ModAssetInfo assetInfo) {
                if (!this.modAssetInfos.Remove(assetInfo))
                    return false;
                if (!Directory.Exists(assetInfo.Folder))
                    return false;
                Directory.Delete(assetInfo.Folder, true);
                return true;
            }
            // A loaded asset is found by its Guid in the cache, then its info leaves the list and
            // its folder is deleted; false when the folder is already gone, though the cache and
            // list entries are removed by then.
            if (this.modAssetDict.Remove(modAsset.Metadata.Description.Guid, out var info)) {
                if (info.ModAssetInfo is not null) {
                    this.modAssetInfos.Remove(info.ModAssetInfo);
                    if (!Directory.Exists(info.ModAssetInfo.Folder))
                        return false;
                    Directory.Delete(info.ModAssetInfo.Folder, true);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Disposes every cached asset and every info, then sets both to null so the next query
        /// scans the folder again.
        /// </summary>
        public void Refresh() {
            if (this.modAssetDict != null) {
                foreach (var (guid, info) in this.modAssetDict) {
                    // An empty using block only calls Dispose, and does nothing for a null
                    // reference.
                    using (info.ModAsset) { }
                }
                this.modAssetDict.Clear();
                this.modAssetDict = null;
            }
            if (this.modAssetInfos != null) {
                foreach (var assetInfo in this.modAssetInfos) {
                    using (assetInfo) { }
                }
                this.modAssetInfos.Clear();
                this.modAssetInfos = null;
            }
        }

        /// <summary>
        /// Performs the same teardown as Refresh, so a later query would scan the folder again.
        /// </summary>
        public void Dispose() {
            if (this.modAssetDict != null) {
                foreach (var (guid, info) in this.modAssetDict) {
                    using (info.ModAsset) { }
                }
                this.modAssetDict.Clear();
                this.modAssetDict = null;
            }
            if (this.modAssetInfos != null) {
                foreach (var assetInfo in this.modAssetInfos) {
                    using (assetInfo) { }
                }
                this.modAssetInfos.Clear();
                this.modAssetInfos = null;
            }
        }

        /// <summary>
        /// Pairs a loaded asset with the info it came from, so RemoveAsset can find its list entry
        /// and folder.
        /// </summary>
        private struct Info {
            public IModAsset   ModAsset;
            public ModAssetInfo ModAssetInfo;
        }
    }
}
