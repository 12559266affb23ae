/*
 * Pairs an IExtension with a WinForms Control; both are plain read/write properties with no
 * checks, so either may be null.
 */
using System.Windows.Forms;

namespace MyDownloader.App.UI
{
	internal class ExtensionControl
	{
		private MyDownloader.Core.Extensions.IExtension iextension;
		private Control control;

		public MyDownloader.Core.Extensions.IExtension Iextension
		{
			get
			{
				return iextension;
			}
			set
			{
				iextension = value;
			}
		}
		public Control Control
		{
			get
			{
				return control;
			}
			set
			{
				control = value;
			}
		}
	}
}
