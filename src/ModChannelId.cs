/*
 * Serializable pair of a channel byte and a UID string naming a mod on one channel, with value
 * equality and hashing over both fields.
 */
using System;

namespace ModFrameworkNs {
    [Serializable]
    public struct ModChannelId : IEquatable<ModChannelId> {
        public byte   ChannelId;
        public string UID;

        /// <summary>
        /// Channel byte 0 counts as no channel, and a null or empty UID is also invalid.
        /// </summary>
        public bool IsValid => this.ChannelId != 0 && !string.IsNullOrEmpty(this.UID);

        public ModChannelId(byte channelId, string uid) {
            this.ChannelId = channelId;
            this.UID       = uid;
        }

        public bool Equals(ModChannelId other) {
            return this.ChannelId == other.ChannelId && this.UID == other.UID;
        }

        public override bool Equals(object obj) {
            return obj is ModChannelId other && this.Equals(other);
        }

        /// <summary>
        /// Hashes both fields, matching Equals, so equal ids land in the same bucket.
        /// </summary>
        public override int GetHashCode() {
            return HashCode.Combine(this.ChannelId, this.UID);
        }
    }
}
