using System;
using System.IO;
using System.Threading;
using DM2WebLib.Utils;

namespace DM2WebLib
{
    /// <summary>
    /// Read-only stream over an inner stream (e.g. a search engine response). Once an inner
    /// stream is set, an inactivity timer runs: if nobody starts reading within ten minutes
    /// (StopTimer not called), the stream closes itself, so an abandoned response is released.
    /// Reads go through to the inner stream.
    /// </summary>
    public class CVStream : Stream
    {
        /// <summary>
        /// Time a stream may wait for its first read before it closes itself.
        /// </summary>
        private static readonly TimeSpan InactivityTimeout = TimeSpan.FromMinutes(10);

        private readonly string name;
        private readonly object timerLock = new object();
        private Stream _inStream;
        private Timer inactivityTimer;

        public CVStream(string name)
        {
            this.name = name;
        }

        public CVStream(string name, Stream inner) : this(name)
        {
            inStream = inner;
        }

        /// <summary>
        /// The inner stream. Setting it starts the inactivity timer.
        /// </summary>
        protected Stream inStream
        {
            get
            {
                return _inStream;
            }
            set
            {
                _inStream = value;
                StartTimer();
            }
        }

        /// <summary>
        /// Stops the inactivity timer; called when reading starts.
        /// </summary>
        protected void StopTimer()
        {
            lock (timerLock)
            {
                if (inactivityTimer != null)
                {
                    inactivityTimer.Dispose();
                    inactivityTimer = null;
                }
            }
        }

        private void StartTimer()
        {
            lock (timerLock)
            {
                if (inactivityTimer != null)
                {
                    inactivityTimer.Dispose();
                }
                inactivityTimer = new Timer(OnTimerExpired, null, InactivityTimeout, Timeout.InfiniteTimeSpan);
            }
        }

        private void OnTimerExpired(object state)
        {
            try
            {
                LogUtil.getLogger().DebugLvl("CVStream::OnTimerExpired", 2, "Stream [{0}] was not read for [{1}]. Closing it", name, InactivityTimeout);
                Close();
            }
            catch (Exception e)
            {
                LogUtil.getLogger().logException("CVStream::OnTimerExpired", e);
            }
        }

        /// <summary>
        /// True while the inner stream can be read.
        /// </summary>
        public override bool CanRead
        {
            get { return _inStream != null && _inStream.CanRead; }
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

        /// <summary>
        /// Reads from the inner stream; stops the inactivity timer.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            StopTimer();
            return _inStream.Read(buffer, offset, count);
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

        /// <summary>
        /// Stops the timer and closes the inner stream.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                StopTimer();
                if (_inStream != null)
                {
                    _inStream.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
