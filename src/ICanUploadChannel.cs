/*
 * Declares what an upload channel offers: sending a local mod's data with success and failure
 * callbacks, and opening its web pages.
 */
using System;
using ModFrameworkNs.Publish;
using UnityEngine;

namespace ModFrameworkNs {
    public interface ICanUploadChannel {
        /// <summary>
        /// 上传自制模组信息到渠道
        /// </summary>
        void UpdateModData(LocalMod mod, string message, Action succeed, Action<ModUpdateErrorReason> reason);

        void OpenModUrl(ModChannelId modChannelId);
        void OpenWorkshopUrl();
    }
}
