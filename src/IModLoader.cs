/*
 * Exposes a read-only collection of mods, with a full refresh and a reload for one mod.
 */
using System.Collections.Generic;
using ModFrameworkNs.Publish;

namespace ModFrameworkNs {
    public interface IModLoader {
        IReadOnlyCollection<IMod> Mods { get; }

        void RefreshMods();
        void ReloadMod(IMod mod);
    }
}
