/*
 * Defines callbacks for a received message and a newly created instance, plus a delegate that
 * returns the object implementing them.
 */
using System;
namespace MyDownloader.App.SingleInstancing
{
    public interface ISingleInstanceEnforcer
    {
        void OnMessageReceived(MessageEventArgs e);
        void OnNewInstanceCreated(EventArgs e);
    }

    public delegate ISingleInstanceEnforcer SingleInstanceEnforcerRetriever();
}
