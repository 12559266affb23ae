using System;

namespace MyDownloader.App.SingleInstancing
{

	/// <summary>
	/// Serializable so that, together with the protected constructor below, the exception can be
	/// rebuilt on the receiving side.
	/// </summary>
	[Serializable()]
	public class SingleInstancingException : Exception
	{

		public SingleInstancingException() : base() { }
		public SingleInstancingException(string message) : base(message) { }
		public SingleInstancingException(string message, Exception inner) : base(message, inner) { }

		//Constructor needs for serialization 
		//when exception propagates from a remoting server to the client.
		protected SingleInstancingException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{ }

	}
}
