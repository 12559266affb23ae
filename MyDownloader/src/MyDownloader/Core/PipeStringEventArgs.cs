/*
 * Event data carrying a single string, set once at construction.
 */
using System;

namespace MyDownloader.Core
{
    public class PipeStringEventArgs : EventArgs
    {
        public PipeStringEventArgs(string pipeString)
        {
            this.PipeString = pipeString;
        }

        public string PipeString { get; private set; }
    }
}
