/*
 * Enters the monitor of each given object in order on construction and exits them in reverse order
 * on Dispose, so one using block can hold several locks at once.
 */
using System;
using System.Threading;

namespace MyDownloader.Core
{
    /// <summary>
    /// Holds the monitors of the given objects until disposed.
    /// </summary>
    internal class ObjectLocker : IDisposable
    {
        private object[] objects;

        public ObjectLocker(params object[] objects)
        {
            this.objects = objects;
            for (int i = 0; i < objects.Length; i++)
            {
                Monitor.Enter(objects[i]);
            }
        }

        public void Dispose()
        {
            for (int i = this.objects.Length - 1; i >= 0; i--)
            {
                Monitor.Exit(this.objects[i]);
            }
        }
    }
}
