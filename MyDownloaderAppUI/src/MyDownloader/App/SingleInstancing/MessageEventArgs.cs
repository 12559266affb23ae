/*
 * Event arguments carrying one arbitrary message object; the constructor throws
 * ArgumentNullException on null, so Message is never null.
 */
using System;

namespace MyDownloader.App.SingleInstancing
{
	[Serializable]
	public class MessageEventArgs : EventArgs 
	{
		public MessageEventArgs(object message)
		{
			if(message == null)
			{
				throw new ArgumentNullException("消息","消息不能为空.");				
			}
			this.message = message;
		}
		public object Message
		{
			get
			{
				return this.message;
			}
		}
		private object message; 
	}
}
