/*
 * Registers a settings extension whose UI side builds one BaseSetUserControl_DataUpdate page
 * captioned like the extension name. On persist, it casts that page back and calls
 * SetBaseOptionRecord to store the edited options.
 */
using System.Windows.Forms;
using MyDownloader.Core.Extensions;

namespace MyDownloader.App.UI
{
	internal class BaseSetExtention_DataUpdate : IExtension
	{
		public string Name
		{
			get
			{
				return "更新资料设置";
			}
		}

		public IUIExtension UIExtension
		{
			get
			{
				// Each read of this property creates a fresh UI extension object, so callers
				// should keep the instance they use.
				return new BaseSetIUIExtention_DataUpdate();
			}
		}
	}

	internal class BaseSetIUIExtention_DataUpdate : IUIExtension
	{
		public Control[] CreateSettingsView()
		{
			BaseSetUserControl_DataUpdate baseSetUserControl_DataUpdate = new BaseSetUserControl_DataUpdate();
			baseSetUserControl_DataUpdate.Text = "更新资料设置";
			return new Control[1]
			{
				baseSetUserControl_DataUpdate
			};
		}

		/// <summary>
		/// The array must be the one returned by CreateSettingsView, because index 0 is cast
		/// directly to the data-update control.
		/// </summary>
		public void PersistSettings(Control[] settingsView)
		{
			((BaseSetUserControl_DataUpdate)settingsView[0]).SetBaseOptionRecord();
		}

		public void LostFocusSettings(Control[] settingsView)
		{
		}
	}
}
