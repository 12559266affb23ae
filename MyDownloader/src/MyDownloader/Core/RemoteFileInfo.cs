/*
 * Describes the remote file before downloading: its size, type, modification time and whether
 * ranged requests work.
 */
using System;

namespace MyDownloader.Core
{
    public class RemoteFileInfo
    {
        public bool AcceptRanges { get; set; }

        public string MimeType { get; set; }

        public long FileSize { get; set; }

        public DateTime LastModified { get; set; }
    }
}
