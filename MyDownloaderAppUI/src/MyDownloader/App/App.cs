/*
 * Builds the program's extensions once, in a fixed order that the options window follows for its
 * pages. The one instance is reached through Instance, and callers take either the whole list or
 * one entry by type.
 */
using System;
using System.Collections.Generic;
using MyDownloader.App.Extensions;
using MyDownloader.App.UI;
using MyDownloader.Core.Extensions;
using MyDownloader.Core.UI;
using MyDownloader.Extension.PersistedList;
using MyDownloader.Extension.Protocols;
using MyDownloader.Extension.SpeedLimit;

namespace MyDownloader.App
{
    /// <summary>
    /// 程序的扩展。选项窗口按次序取各页：基本设置、默认路径、代理、限速、更新资料设置；
    /// 下载列表扩展在建立时读入保存的下载列表。
    /// </summary>
    public class App
    {
        /// <summary>
        /// Set by the static initializer, so the private constructor runs exactly once, before the
        /// first use of Instance.
        /// </summary>
        private static App instance = new App();

        private List<IExtension> extensions = new List<IExtension>();

        private App()
        {
            this.extensions.Add(new BaseSetExtension());
            this.extensions.Add(new SaveFolderExtension());
            this.extensions.Add(new ProxyExtension());
            this.extensions.Add(new SpeedLimitExtension());
            this.extensions.Add(new BaseSetExtention_DataUpdate());
            this.extensions.Add(new PersistedListExtension());
        }

        public static App Instance
        {
            get { return instance; }
        }

        public List<IExtension> Extensions
        {
            get { return this.extensions; }
        }

        public IExtension GetExtensionByType(Type type)
        {
            // Returns the first extension in list order that is of the given type, derives from it
            // or implements it; returns null when none matches.
            return this.extensions.Find(extension => type.IsInstanceOfType(extension));
        }
    }
}
