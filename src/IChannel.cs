/*
 * A channel mod loader that can report whether it is valid and be initialised.
 */
namespace ModFrameworkNs {
    public interface IChannel : IChannelModLoader {
        bool IsValid { get; }
        void Init();
    }
}
