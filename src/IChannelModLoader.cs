/*
 * Adds a byte channel identifier to the mod loader contract.
 */
namespace ModFrameworkNs {
    public interface IChannelModLoader : IModLoader {
        byte ChannelId { get; }
    }
}
