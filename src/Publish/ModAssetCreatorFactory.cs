/*
 * Keeps one static, process-wide registry of asset creators, keyed by the creator's AssetType
 * string. Lookups go either by type string, optionally narrowed to a typed creator, or by scanning
 * for any creator that produces a given asset class.
 */
using System.Collections.Generic;

namespace ModFrameworkNs.Publish {
    /// <summary>
    /// The creators the game registers, one per asset type; a later one for a type replaces it.
    /// </summary>
    public static class ModAssetCreatorFactory {
        private static readonly Dictionary<string, IModAssetCreator> creators = new();

        public static void Register(IModAssetCreator modAssetCreator) {
            // The indexer replaces an earlier creator of the same type. A null AssetType throws,
            // because Dictionary keys cannot be null.
            creators[modAssetCreator.AssetType] = modAssetCreator;
        }

        public static bool TryGetModAssetCreator(string assetType, out IModAssetCreator modAssetCreator) {
            // A null type is looked up as the empty string, so it matches only a creator whose
            // AssetType is empty, rather than throwing.
            return creators.TryGetValue(assetType ?? string.Empty, out modAssetCreator);
        }

        public static bool TryGetModAssetCreator<TModAsset>(string assetType,
            out IModAssetCreator<TModAsset> modAssetCreator) where TModAsset : IModAsset {
            TryGetModAssetCreator(assetType, out var creator);
            // A creator that is registered under this type but serves another asset class yields
            // null and false.
            modAssetCreator = creator as IModAssetCreator<TModAsset>;
            return modAssetCreator != null;
        }

        public static bool TryGetModAssetCreatorByAsset<TModAsset>(out IModAssetCreator<TModAsset> modAssetCreator)
            where TModAsset : IModAsset {
            // The first typed creator met in the dictionary's enumeration wins, so with two
            // candidates the choice is not fixed.
            foreach (var creator in creators.Values) {
                if (creator is IModAssetCreator<TModAsset> typed) {
                    modAssetCreator = typed;
                    return true;
                }
            }
            modAssetCreator = null;
            return false;
        }
    }
}
