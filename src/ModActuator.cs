/*
 * Runs one mod's functions: it holds the mod, its runner context and a list of function objects,
 * and drives their lifecycle. Init fetches the mod's settings by location and initialises each
 * listed function; EnableFunctions and DisableFunctions start and stop the bootable ones; Dispose
 * tears them down in reverse order. A function registered while enabled is initialised and started
 * at once, while one added before that only waits in the list. An exception from one function
 * during these passes is logged and does not stop the rest.
 */
using System;
using System.Collections.Generic;
using ModFrameworkNs.Publish;
using UnityEngine;

namespace ModFrameworkNs {
    public class ModActuator : IModContext {
        public readonly IMod                     Mod;
        public readonly IModRunnerContext        RunnerContext;
        public          List<IModFunction>       ModFunctions    => this.modFunctions;
        public          bool                     IsEnable        => this.isEnable;
        private readonly List<IModFunction>      modFunctions    = new();
        private          bool                    isEnable;
        private          IModSettings            modSettings;

        public ModActuator(IMod mod, IModRunnerContext runnerContext) {
            this.Mod           = mod;
            this.RunnerContext = runnerContext;
        }

        /// <summary>
        /// Returns false when not enabled, meaning the function was only listed and neither Init
        /// nor Enable ran for it; exceptions here are not caught.
        /// </summary>
        public bool RegisterFunction(IModFunction modFunction) {
            this.modFunctions.Add(modFunction);
            if (!this.isEnable)
                return false;
            modFunction.Init(this);
            if (modFunction is IBootableModFunction bootableModFunction)
                bootableModFunction.Enable();
            return true;
        }

        /// <summary>
        /// While disabled the function is only dropped from the list; while enabled it is also
        /// disabled and then disposed, in that order.
        /// </summary>
        public bool UnregisterFunction(IModFunction modFunction) {
            this.modFunctions.Remove(modFunction);
            if (!this.isEnable)
                return false;
            if (modFunction is IBootableModFunction bootableModFunction)
                bootableModFunction.Disable();
            modFunction.Dispose();
            return true;
        }

        public virtual void Log(string message) => Debug.Log(message);

        public virtual void LogError(string message) => Debug.LogError(message);

        public virtual void LogWarning(string message) => Debug.LogWarning(message);

        public void Init() {
            // Settings are fetched before any function's Init, so a function can read Settings
            // through this context during its own Init.
            this.modSettings = this.RunnerContext.GetModSettings(this.Mod.Location);
            for (var i = 0; i < this.modFunctions.Count; i++) {
                var modFunction = this.modFunctions[i];
                try {
                    modFunction.Init(this);
                } catch (Exception e) {
                    Debug.LogException(e);
                }
            }
        }

        public void Dispose() {
            // Walks backwards so the last registered function is disposed first; the list itself
            // is not cleared.
            for (var i = this.modFunctions.Count - 1; i >= 0; i--) {
                var modFunction = this.modFunctions[i];
                try {
                    modFunction.Dispose();
                } catch (Exception e) {
                    Debug.LogException(e);
                }
            }
        }

        public void EnableFunctions() {
            // The flag guards against a second call enabling bootable functions twice.
            if (this.isEnable)
                return;
            this.isEnable = true;
            for (var i = 0; i < this.modFunctions.Count; i++) {
                var modFunction = this.modFunctions[i];
                if (modFunction is IBootableModFunction bootableModFunction) {
                    try {
                        bootableModFunction.Enable();
                    } catch (Exception e) {
                        // Logs the function's full type name with the exception text, unlike the
                        // other passes, which log the raw exception.
                        Debug.LogError($"模组功能[{modFunction.GetType().FullName}]加载失败: {e}");
                    }
                }
            }
        }

        public void DisableFunctions() {
            if (!this.isEnable)
                return;
            this.isEnable = false;
            for (var i = 0; i < this.modFunctions.Count; i++) {
                var modFunction = this.modFunctions[i];
                if (modFunction is IBootableModFunction bootableModFunction) {
                    try {
                        bootableModFunction.Disable();
                    } catch (Exception e) {
                        Debug.LogException(e);
                    }
                }
            }
        }

        IMod IModContext.Mod => this.Mod;
        IModRunnerContext IModContext.RunnerContext => this.RunnerContext;

        /// <summary>
        /// Null until Init has run.
        /// </summary>
        IModSettings IModContext.Settings => this.modSettings;

        /// <summary>
        /// Compares exact runtime types, so a subclass of the given type is not found; the generic
        /// overload below uses is and does match subclasses.
        /// </summary>
        public bool TryGetModFunction(Type type, out IModFunction modFunction) {
            foreach (var m in this.modFunctions) {
                if (m.GetType() == type) {
                    modFunction = m;
                    return true;
                }
            }
            modFunction = null;
            return false;
        }

        public bool TryGetModFunction<TModFunction>(out TModFunction modFunction) where TModFunction : IModFunction {
            foreach (var m in this.modFunctions) {
                if (m is TModFunction f) {
                    modFunction = f;
                    return true;
                }
            }
            modFunction = default;
            return false;
        }
    }
}
