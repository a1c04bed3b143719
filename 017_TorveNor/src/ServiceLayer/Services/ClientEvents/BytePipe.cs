using System;
using System.IO;

namespace TorveNor.ServiceLayer.Services.ClientEvents
{
    /// <summary>
    /// A stream implementation based on a buffer. You can read and write from this stream like a normal stream. 
    /// But once the bytes are read they are discarded. If more data is written to the pipe,the buffer is increased
    /// by as much as the new bytes written(might be a little more)
    /// 
    /// This uses <code>System.Buffer.BlockCopy</code> for data manipulation
    /// </summary>
    public class BytePipe : Stream, IPipe
    {
        /// <summary>
        /// Count of written bytes not yet read. Unread bytes always lie from _read up to _write, so
        /// _write equals _read plus _available.
        /// </summary>
        private int _available;
        private byte[] _buffer;
        private int _incrementBy = 1024;
        public readonly int MaxBufferSize;
        private int _read = 0;
        public object SyncRoot = new object();
        private int _write = 0;

        /// <summary>
        /// size is the starting buffer length and must be at least 16. MaxBufferSize only limits
        /// writes through CanWrite; it does not cap the array length.
        /// </summary>
        public BytePipe(int size, int MaxBufferSize)
        {
            if (size < 16)
            {
                throw new ArgumentException("The size must be greater than 15");
            }
            Array.Resize<byte>(ref _buffer, size);
            // Each growth adds 2048 spare bytes beyond what the pending write needs.
            this._incrementBy = 0x800;
            this.MaxBufferSize = MaxBufferSize;
        }

        /// <summary>
        /// Writes bytes to the pipe
        /// </summary>
        public override void Write(byte[] buf, int start, int length)
        {
            // CanWrite turns false only once the unread bytes already exceed MaxBufferSize. A
            // single write can carry the pipe past the limit, and only the next write throws.
            if (!this.CanWrite)
            {
                throw new InvalidOperationException();
            }
            // When the write fits after the last written byte, the buffer is not compacted or
            // grown and nothing is moved.
            if ((this._write + length) > this._buffer.Length)
            {
                lock (this.SyncRoot)
                {
                    // Shift the unread bytes to the front so space freed by earlier reads is
                    // reused before the array is grown.
                    if (this._read > 0)
                    {
                        Buffer.BlockCopy(this._buffer, this._read, this._buffer, 0, this._available);
                        this._read = 0;
                        this._write = this._available;
                    }
                    // Checked again because compaction alone may have made enough room.
                    if ((this._write + length) > this._buffer.Length)
                    {
                        // New length is _write + length + 2048. With 1000 unread bytes and a
                        // 500-byte write into 1024, the buffer becomes 1000 + 500 + 2048 = 3548.
                        int size = (this._write + length) - 1 + this._incrementBy;
                        Array.Resize<byte>(ref this._buffer, size + 1);
                    }
                }
            }
            lock (this.SyncRoot)
            {
                Buffer.BlockCopy(buf, start, this._buffer, this._write, length);
                this._write += length;
                this._available += length;
            }
        }

        /// <summary>
        /// Reads the specified number of bytes from the pipe.  If the pipe does not have specified number of
        /// available bytes then an <code>System.IO.EndOfStreamException</code> is thrown. Use the <code>Available</code> 
        /// property to determine the number of bytes which can be read.
        /// </summary>
        /// <param name="count">Number of bytes to read from the pipe.</param>
        /// <returns>Array of bytes read from the pipe</returns>
        public byte[] Read(int count)
        {
            if (count < 1)
            {
                throw new ArgumentException("The count must be greater than 0");
            }
            byte[] buffer = null;
            lock (this.SyncRoot)
            {
                // This overload is all-or-nothing. It throws rather than return fewer bytes than
                // asked.
                if (count > this.Available)
                {
                    throw new EndOfStreamException("The buffer does not have the specified number of bytes . Use Pipe.Available property to determine the number of bytes which can be read");
                }
                buffer = new byte[count];
                Buffer.BlockCopy(this._buffer, this._read, buffer, 0, count);
                // Consumed bytes stay in the array until a later Write compacts them away.
                this._read += count;
                this._available -= count;
                return buffer;
            }
        }

        /// <summary>
        /// The number of bytes available for reading in the pipe
        /// </summary>
        public int Available
        {
            get
            {
                return this._available;
            }
        }

        public override bool CanWrite
        {
            get
            {
                return (this._available <= this.MaxBufferSize);
            }
        }

        public override bool CanRead
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Returns false always.
        /// </summary>
        public override bool CanSeek
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The number of bytes available to read in the pipe
        /// </summary>
        public override long Length
        {
            // This shrinks as bytes are read. It is not the buffer size.
            get
            {
                return (long) this.Available;
            }
        }

        /// <summary>
        /// Throws <code>NotImplementedException</code> if get or set is called
        /// </summary>
        public override long Position
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Throws <code>NotImplementedException</code>
        /// </summary>
        public override void Flush()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// If <code>count</code> is greater than the amount of bytes available then the number of available bytes are
        /// read into the buffer.
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public override int Read(byte[] buffer, int offset, int count)
        {
            if (count < 1)
            {
                throw new ArgumentException("The count must be greater than 0");
            }
            lock (this.SyncRoot)
            {
                // Short reads are allowed here. An empty pipe returns 0, which Stream callers take
                // as end of data.
                if (count > this.Available)
                {
                    count = this.Available;
                }
                Buffer.BlockCopy(this._buffer, this._read, buffer, offset, count);
                this._read += count;
                this._available -= count;
            }
            return count;
        }

        /// <summary>
        /// Throws <code>NotImplementedException</code>
        /// </summary>
        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Throws <code>NotImplementedException</code>
        /// </summary>
        public override void SetLength(long value)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// pos counts from the first unread byte. Bytes are overwritten in place and neither
        /// counter moves, so Available does not change.
        /// </summary>
        public void SetBytes(int pos, byte[] b, int offset, int count)
        {
            lock (this.SyncRoot)
            {
                Buffer.BlockCopy(b, offset, this._buffer, this._read + pos, count);
            }
        }
    }

}
