/*
 * Event data carrying one double progress value, set at construction and writable afterward.
 */
using System;

namespace MyDownloader.Core
{
    public class ProgressChangedEventArgs : EventArgs
    {
        public ProgressChangedEventArgs(double progress)
        {
            Progress = progress;
        }

        public double Progress { get; set; }
    }
}
