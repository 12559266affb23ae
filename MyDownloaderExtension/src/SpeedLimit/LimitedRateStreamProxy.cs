using System;
using System.IO;

namespace MyDownloader.Extension.SpeedLimit
{
    /// <summary>
    /// A read-only stream that waits after each read as the speed limit requires.
    /// </summary>
    internal class LimitedRateStreamProxy : Stream
    {
        private Stream stream;
        private SpeedLimitExtension speedLimit;

        public LimitedRateStreamProxy(Stream stream, SpeedLimitExtension speedLimit)
        {
            this.stream = stream;
            this.speedLimit = speedLimit;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int read = this.stream.Read(buffer, offset, count);
            this.speedLimit.WaitForRate(read);
            return read;
        }

        public override bool CanRead
        {
            get { return true; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override bool CanWrite
        {
            get { return false; }
        }

        public override long Length
        {
            get { throw new NotSupportedException(); }
        }

        public override long Position
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.stream.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
