// The start of this library: a console program that does the game's part on a mod folder named on
// its command line, with an optional image file for the icon, and prints what each step gives back.
using System;
using System.IO;
using ModFrameworkNs;
using ModFrameworkNs.Publish;
using UnityEngine;

// With no argument the folder defaults to "example-mod" under the temp path. GetFullPath makes it
// absolute before it is handed to NewMod and Load.
var folder   = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "example-mod"));
var iconPath = args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "example-icon.png");
// A short placeholder file is written only when nothing exists at the icon path, so an image named
// on the command line is never overwritten.
if (!File.Exists(iconPath))
    File.WriteAllBytes(iconPath, new byte[] {0x89, 0x50, 0x4E, 0x47});

// NewMod only sets the UID and folder in memory. Save is what writes ModBasicMetadata.FileName, so
// the printed check is true only after both calls.
var newMod = new LocalMod();
newMod.NewMod(42, folder);
newMod.Save();
Console.WriteLine($"NewMod, Save: metadata written {File.Exists(Path.Combine(folder, ModBasicMetadata.FileName))}");

// A second LocalMod reads the same folder back, so the printed UID, version and location equality
// show what survived the write to disk.
var mod = new LocalMod();
mod.Load(folder);
Console.WriteLine($"Load: UID {mod.Metadata.UID}, version {mod.Metadata.Version}, location as new {mod.Location.Equals(newMod.Location)}");

// SetIcon copies the image into the mod folder as Icon.png; the printed length is the size of that
// copy.
mod.SetIcon(iconPath);
Console.WriteLine($"SetIcon: Icon.png {new FileInfo(Path.Combine(folder, "Icon.png")).Length} bytes");

// AddChannelId changes only the in-memory metadata. The Save and Load that follow are needed for
// TryGetChannelId to show the id came back from disk.
mod.Metadata.AddChannelId(new ModChannelId(2, "workshop-7"));
mod.Save();
mod.Load(folder);
// The returned bool is ignored; if channel 2 were missing, channelId would be its default value.
mod.Metadata.TryGetChannelId(2, out var channelId);
Console.WriteLine($"AddChannelId, Save, Load: channel 2 is {channelId.UID}");

// Each asset gets its own assets/<guid> folder. Its metadata Type "text" is the key
// TextAssetCreator registers under.
foreach (var (guid, text) in new[] {("a1", "first"), ("b2", "second")}) {
    var assetFolder = Path.Combine(folder, "assets", guid);
    Directory.CreateDirectory(assetFolder);
    File.WriteAllText(Path.Combine(assetFolder, "assetmetadata.json"), $"{{\"Description\":{{\"Guid\":\"{guid}\",\"Type\":\"text\"}}}}");
    File.WriteAllText(Path.Combine(assetFolder, "text.txt"), text);
}
// This must come before GetAllAssets<TextAsset>: the holder finds the creator by its
// IModAssetCreator<TextAsset> type, and with no match ModAssetHolderTests expects a null result,
// which the foreach at 42 could not iterate.
ModAssetCreatorFactory.Register(new TextAssetCreator());
// Infos come from the metadata files alone; no creator is involved yet.
foreach (var info in mod.AssetHolder.GetAllAssetInfos())
    Console.WriteLine($"Asset info: {info.Metadata.Description.Guid} of type {info.Metadata.Description.Type}");
foreach (var asset in mod.AssetHolder.GetAllAssets<TextAsset>())
    Console.WriteLine($"Asset loaded: {asset.Metadata.Description.Guid} says {asset.Text}");

// The function is registered before Init, so Init passes it its context with settings from
// RunnerContext. EnableFunctions then switches IsEnable to true, and DisableFunctions switches it
// back to false.
var actuator = new ModActuator(mod, new RunnerContext());
actuator.RegisterFunction(new GreetingFunction());
actuator.Init();
actuator.EnableFunctions();
Console.WriteLine($"EnableFunctions: enabled {actuator.IsEnable}");
actuator.DisableFunctions();
Console.WriteLine($"DisableFunctions: enabled {actuator.IsEnable}");
actuator.Dispose();
// The holder is disposed separately from the actuator and releases the assets it loaded.
mod.AssetHolder.Dispose();

/// <summary>
/// The creator fills Metadata. Text is read later, in Init, from the asset's own folder.
/// </summary>
class TextAsset : IModAsset {
    public ModAssetBasicMetadata Metadata { get; set; }
    public string                Text;

    public void Init(IModAssetCreator modAssetCreator, IMod mod, string folder) {
        this.Text = File.ReadAllText(Path.Combine(folder, "text.txt"));
    }

    public void Dispose() { }
}

class TextAssetCreator : IModAssetCreator<TextAsset> {
    public string AssetType => "text";

    /// <summary>
    /// Always returns true. A folder without assetmetadata.json makes ReadAllText throw instead of
    /// returning false.
    /// </summary>
    public bool TryLoadFromFolder(IMod mod, string folder, out IModAsset modAsset) {
        var json = File.ReadAllText(Path.Combine(folder, "assetmetadata.json"));
        modAsset = new TextAsset {Metadata = JsonUtility.FromJson<ModAssetBasicMetadata>(json)};
        return true;
    }
}

class Settings : IModSettings {
    public string Greeting = "hello";
}

/// <summary>
/// Every call returns a fresh Settings, so changes made by one function are not seen by another.
/// </summary>
class RunnerContext : IModRunnerContext {
    public IModSettings GetModSettings(ModLocation location) {
        Console.WriteLine($"GetModSettings: channel {location.Channel}, UID {location.UID}");
        return new Settings();
    }
}

class GreetingFunction : IBootableModFunction {
    private IModContext context;

    public void Init(IModContext context) {
        this.context = context;
        // The cast holds only because RunnerContext above always returns Settings.
        context.Log($"Function Init: settings say {((Settings)context.Settings).Greeting}");
    }

    public void Enable()  => this.context.Log("Function Enable");
    public void Disable() => this.context.Log("Function Disable");
    public void Dispose() => this.context.Log("Function Dispose");
}
