/*
 * Serializable pairing of a mod location with its version string.
 */
using System;
using ModFrameworkNs.Publish;

namespace ModFrameworkNs {
    [Serializable]
    public struct ModVersion {
        public ModLocation Location;
        public string      Version;
    }
}
