using System;
using System.IO;
using UnityEngine;

namespace ModFrameworkNs.Publish {
    [Serializable]
    public class ModBasicMetadata {
        public const string FileName = "modmetadata.json";

        public ulong  UID;
        public string Version;

        /// <summary>
        /// Writes every public field of the actual type, so a subclass's fields are saved too.
        /// </summary>
        public void Save(string folder) {
            File.WriteAllText(Path.Combine(folder, FileName), JsonUtility.ToJson(this));
        }
    }
}
