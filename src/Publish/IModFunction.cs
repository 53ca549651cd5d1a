using System;

namespace ModFrameworkNs.Publish {
    /// <summary>
    /// A piece of a mod's behaviour, run by ModActuator.
    /// </summary>
    public interface IModFunction : IDisposable {
        void Init(IModContext context);
    }

    /// <summary>
    /// A function that is also switched on and off with its mod.
    /// </summary>
    public interface IBootableModFunction : IModFunction {
        void Enable();
        void Disable();
    }
}
