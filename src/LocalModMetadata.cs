/*
 * Holds serializable metadata for a locally made mod, adding per-channel ids and a visibility
 * setting to the basic metadata. The id array is treated as keyed by the channel byte: lookup, add
 * and remove all match on that byte alone. Adding and removing replace the array with a new one
 * rather than resizing it.
 */
using System;
using System.Linq;
using ModFrameworkNs.Publish;
using UnityEngine;

namespace ModFrameworkNs {
    [Serializable]
    public class LocalModMetadata : ModBasicMetadata {
        public ModChannelId[]    ChannelIds = Array.Empty<ModChannelId>();
        public ModVisibilityType ModVisibilityType;

        /// <summary>
        /// ChannelIds starts empty, so a new mod can look up and add ids before any are saved.
        /// </summary>
        public bool TryGetChannelId(byte channelId, out ModChannelId modChannelId) {
            for (var i = 0; i < this.ChannelIds.Length; i++) {
                if (this.ChannelIds[i].ChannelId == channelId) {
                    modChannelId = this.ChannelIds[i];
                    return true;
                }
            }

            modChannelId = default;
            return false;
        }

        /// <summary>
        /// An entry with the same channel byte is overwritten in place; otherwise the id is
        /// appended, so ids added only through here keep one entry per channel.
        /// </summary>
        public void AddChannelId(ModChannelId modChannelId) {
            for (var i = 0; i < this.ChannelIds.Length; i++) {
                if (this.ChannelIds[i].ChannelId == modChannelId.ChannelId) {
                    this.ChannelIds[i] = modChannelId;
                    return;
                }
            }
            // Append plus ToArray builds a new array one longer, leaving any earlier reference to
            // the old array unchanged.
            this.ChannelIds = ChannelIds.Append(modChannelId).ToArray();
        }

        /// <summary>
        /// Matches on the channel byte only; the UID of the argument is ignored, so any entry for
        /// that channel is dropped.
        /// </summary>
        public void RemoveChannelId(ModChannelId modChannelId) {
            this.ChannelIds = this.ChannelIds
                .Where(t => t.ChannelId != modChannelId.ChannelId)
                .ToArray();
        }

        public void RemoveChannelId(byte channelId) {
            this.ChannelIds = this.ChannelIds
                .Where(t => t.ChannelId != channelId)
                .ToArray();
        }
    }
}
