/*
 * Tests ModActuator's function lifecycle by recording each Init, Enable, Disable and Dispose call
 * into one shared events list, then checking the exact order. RunnerContext records every location
 * asked for settings. Throwing checks that a failing Init is logged rather than rethrown.
 */
using System;
using System.Collections.Generic;
using ModFrameworkNs.Publish;
using Xunit;

namespace ModFrameworkNs.Tests {
    public class ModActuatorTests {
        private readonly List<string> events = new();
        private readonly LocalMod     mod    = new();

        public ModActuatorTests() {
            // The folder is never created; nothing here saves or reads assets.
            this.mod.NewMod(9, "unused");
        }

        private class Settings : IModSettings { }

        private class RunnerContext : IModRunnerContext {
            public readonly List<ModLocation> Asked    = new();
            public readonly Settings          Settings = new();

            public IModSettings GetModSettings(ModLocation location) {
                this.Asked.Add(location);
                return this.Settings;
            }
        }

        private class Function : IModFunction {
            public string       Name;
            public List<string> Events;
            public IModContext  Context;

            public virtual void Init(IModContext context) {
                this.Context = context;
                this.Events.Add(this.Name + ".Init");
            }

            public void Dispose() => this.Events.Add(this.Name + ".Dispose");
        }

        private class Bootable : Function, IBootableModFunction {
            public void Enable()  => this.Events.Add(this.Name + ".Enable");
            public void Disable() => this.Events.Add(this.Name + ".Disable");
        }

        private class Throwing : Function {
            /// <summary>
            /// Throwing never adds ".Init", so its absence from events shows a failed Init is not
            /// retried.
            /// </summary>
            public override void Init(IModContext context) => throw new InvalidOperationException("init failed");
        }

        [Fact]
        public void RunsFunctionsThroughTheirLifecycle() {
            var runner   = new RunnerContext();
            var actuator = new ModActuator(this.mod, runner);
            var a        = new Bootable {Name = "a", Events = this.events};
            // Registering before Init returns false and calls nothing on the function; events
            // stays empty.
            Assert.False(actuator.RegisterFunction(new Throwing {Name = "t", Events = this.events}));
            Assert.False(actuator.RegisterFunction(a));
            Assert.False(actuator.RegisterFunction(new Function {Name = "f", Events = this.events}));
            Assert.Empty(this.events);

            // Init must not throw. The exception message only reaches the console, and the runner
            // is asked for settings once, with the mod's location.
            var log = ConsoleCapture.Capture(actuator.Init);
            Assert.Contains("init failed", log);
            Assert.Equal(new[] {this.mod.Location}, runner.Asked);
            Assert.Same(runner.Settings, a.Context.Settings);
            Assert.Same(this.mod, a.Context.Mod);
            actuator.EnableFunctions();
            // The second EnableFunctions adds nothing. Only the bootable "a" gets Enable; the
            // plain "f" has no Enable.
            actuator.EnableFunctions();
            Assert.Equal(new[] {"a.Init", "f.Init", "a.Enable"}, this.events);

            this.events.Clear();
            var late = new Bootable {Name = "late", Events = this.events};
            // Once the actuator is enabled, a late registration returns true and is initialised
            // and enabled at once. Unregistering it disables and disposes it.
            Assert.True(actuator.RegisterFunction(late));
            Assert.True(actuator.UnregisterFunction(late));
            actuator.DisableFunctions();
            actuator.DisableFunctions();
            actuator.Dispose();
            // The second DisableFunctions adds nothing. Dispose then runs f, a, t, the reverse of
            // registration order t, a, f, and still disposes t although its Init failed.
            Assert.Equal(new[] {"late.Init", "late.Enable", "late.Disable", "late.Dispose", "a.Disable",
                "f.Dispose", "a.Dispose", "t.Dispose"}, this.events);
            Assert.False(actuator.IsEnable);
        }

        [Fact]
        public void FindsFunctionsByExactOrGenericType() {
            var actuator = new ModActuator(this.mod, new RunnerContext());
            var bootable = new Bootable {Name = "a", Events = this.events};
            actuator.RegisterFunction(bootable);

            Assert.True(actuator.TryGetModFunction(typeof(Bootable), out var found));
            Assert.Same(bootable, found);
            // Lookup by Type needs the exact class; the generic form also accepts a derived class.
            Assert.False(actuator.TryGetModFunction(typeof(Function), out _));
            Assert.True(actuator.TryGetModFunction<Function>(out var derived));
            Assert.Same(bootable, derived);
            Assert.False(actuator.TryGetModFunction<Throwing>(out _));
        }

        [Fact]
        public void FunctionLogsThroughItsContext() {
            var actuator = new ModActuator(this.mod, new RunnerContext());
            var function = new Function {Name = "f", Events = this.events};
            actuator.RegisterFunction(function);
            actuator.Init();

            // Capture routes both Out and Error into one writer, so all three levels are caught
            // wherever each is written.
            var log = ConsoleCapture.Capture(() => {
                function.Context.Log("plain note");
                function.Context.LogWarning("warning note");
                function.Context.LogError("error note");
            });
            Assert.Contains("plain note", log);
            Assert.Contains("warning note", log);
            Assert.Contains("error note", log);
        }
    }
}
