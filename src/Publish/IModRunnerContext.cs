namespace ModFrameworkNs.Publish {
    /// <summary>
    /// The game's side of running mods; it holds each mod's settings by location.
    /// </summary>
    public interface IModRunnerContext {
        IModSettings GetModSettings(ModLocation location);
    }
}
