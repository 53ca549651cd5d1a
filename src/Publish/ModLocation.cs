using System;

namespace ModFrameworkNs.Publish {
    /// <summary>
    /// Where a mod comes from: a channel and the mod's UID there. Equal fields give equal locations.
    /// </summary>
    [Serializable]
    public struct ModLocation {
        public byte  Channel;
        public ulong UID;

        public static ModLocation Create(byte channel, ulong uid) {
            return new ModLocation {
                    Channel = channel,
                    UID     = uid
            };
        }
    }
}
