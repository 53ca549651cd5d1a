using System;

namespace ModFrameworkNs.Publish {
    /// <summary>
    /// What a mod function sees of the mod that runs it.
    /// </summary>
    public interface IModContext {
        IMod              Mod           { get; }
        IModRunnerContext RunnerContext { get; }
        IModSettings      Settings      { get; }

        void Log(string message);
        void LogError(string message);
        void LogWarning(string message);

        bool TryGetModFunction(Type type, out IModFunction modFunction);
        bool TryGetModFunction<TModFunction>(out TModFunction modFunction) where TModFunction : IModFunction;
    }
}
