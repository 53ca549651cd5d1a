namespace ModFrameworkNs.Publish {
    /// <summary>
    /// A mod's settings, as the game keeps them.
    /// </summary>
    public interface IModSettings { }
}
