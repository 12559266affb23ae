/*
 * Declares ten private delegate types inside the DownloaderUserControl partial class. All return
 * void, and eight of them take no arguments.
 */
using System;
using System.Windows.Forms;
using common;

namespace MyDownloader.App.UI
{
	public partial class DownloaderUserControl : System.Windows.Forms.UserControl, MyDownloader.App.SingleInstancing.ISingleInstanceEnforcer
	{
		#region Delegate define
		private delegate void UpdateLblDataUpdateTipThreadDelegate();
		private delegate void UpdateUICallBackDelegate();
		private delegate void WebNewsPanelVisibleChangedRefreshDelegate();
		/// <summary>
		/// One of the two delegates with parameters: it carries a source id and a machine-id
		/// string.
		/// </summary>
		private delegate void TreeViewDataListRefreshBySourceIdDelegate(string sourceId, string machineIds);
		private delegate void TreeViewDataListRefreshDelegate();
		private delegate void TreeViewDataListFroHelperDelegate();
		private delegate void TableTimeRefreshDelegate();
		private delegate void setTabPanelDownDelegate();
		/// <summary>
		/// The other delegate with a parameter, taking a single string value.
		/// </summary>
		private delegate void setTableViewDelegate(string value);
		private delegate void delegateplayList();

		#endregion
	}
}
