/*
 * Wraps an ISingleInstanceEnforcer in a MarshalByRefObject so it is reached by reference across
 * remoting boundaries; the constructor rejects null and the lease override keeps the proxy from
 * expiring.
 */
using System;

namespace MyDownloader.App.SingleInstancing
{
    /// <summary>
    /// 远程代理对象
    /// </summary>
    internal class SingleInstanceProxy : MarshalByRefObject
    {
        //单一远程对象引用
        private ISingleInstanceEnforcer enforcer;

        public SingleInstanceProxy(ISingleInstanceEnforcer enforcer)
        {
            // Rejecting null here means Enforcer never returns null.
            if (enforcer == null)
            {
                throw new ArgumentNullException("enforcer", "enforcer cannot be null.");
            }
            this.enforcer = enforcer;
        }

        /// <summary>
        /// 远程对象
        /// </summary>
        public ISingleInstanceEnforcer Enforcer
        {
            get
            {
                return enforcer;
            }
        }

        /// <summary>
        /// 远程对象生命周期
        /// </summary>
        /// <returns></returns>
        public override object InitializeLifetimeService()
        {           
            // Under .NET Remoting a null lease means the object never expires, so the proxy stays
            // reachable for the life of the application domain.
            return null;
        }
    }
}
