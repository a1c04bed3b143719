/*
 * Keeps bytes in one array as a first-in, first-out queue: Write appends at _write, both Read
 * methods take bytes from _read onward, and _available counts the bytes between them. When a write
 * does not fit after _write, the unread bytes are first moved to the front, and the array grows
 * only if it is still too small. Seek, Position, Flush and SetLength throw.
 */
using System;
using System.IO;



namespace TorveNor.ServiceLayer.Services.ClientEvents
{
    public class BytePipe : Stream, IPipe
    {
        /// <summary>
        /// CanWrite checks this limit against the bytes still waiting to be read, not against the
        /// array length.
        /// </summary>
        public readonly int MaxBufferSize;

        int _available;

        byte[] _buffer;

        /// <summary>
        /// The constructor replaces 1024 with 2048; this is the spare room added each time the
        /// array grows.
        /// </summary>
        int _incrementBy = 1024;
        int _read = 0;
        int _write = 0;

        public object SyncRoot = new object();

        public BytePipe(int size, int MaxBufferSize)
        {
            if (size < 16)
                throw new ArgumentException("The size must be greater than 15");

            // Array.Resize on the still-null _buffer creates a new zeroed array of exactly size
            // bytes.
            System.Array.Resize<byte>(ref _buffer, size);

            _incrementBy = 2048;
            this.MaxBufferSize = MaxBufferSize;

        }

        public int Available
        {
            get
            {
                return _available;
            }
        }

        public override bool CanWrite
        {
            get
            {
                // The check runs before the new bytes are added, so a single Write can push
                // _available past MaxBufferSize; further writes then throw until reads lower it.
                return _available <= MaxBufferSize;
            }
        }


        public override bool CanRead
        {
            get { return true; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }


        public override long Length
        {
            get { return Available; }
        }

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

        public override void Flush()
        {
            throw new NotImplementedException();
        }

        public override void Write(byte[] buf, int start, int length)
        {
            if (!CanWrite)
            {
                throw new InvalidOperationException();
            }

            // When the buffer has room after the last written byte, it is not compacted or grown
            // and nothing is moved.
            if ((_write + length) > _buffer.Length)
            {
                lock (SyncRoot)
                {
                    // Example: a 16-byte array with _read 10, _write 14 and 4 bytes available.
                    // Writing 6 needs 20, so the 4 unread bytes move to index 0, _write becomes 4,
                    // and 4 + 6 fits without growing.
                    if (_read > 0)
                    {
                        System.Buffer.BlockCopy(_buffer, _read, _buffer, 0, _available);
                        _read = 0;
                        _write = _available;
                    }

                    if ((_write + length) > _buffer.Length)
                    {
                        // The new length is _write + length + _incrementBy; for example, _write 16
                        // and length 10 give 2074 bytes.
                        int newSize = (_write + length - 1 + _incrementBy);
                        Array.Resize<byte>(ref _buffer, newSize + 1);
                    }

                }

            }

            lock (SyncRoot)
            {
                System.Buffer.BlockCopy(buf, start, _buffer, _write, length);

                _write += length;
                _available += length;
            }

        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if (count < 1)
            {
                throw new ArgumentException("The count must be greater than 0");
            }

            lock (SyncRoot)
            {


                // Unlike Read(int), a short queue is not an error here: fewer bytes are copied, or
                // 0 when it is empty.
                if (count > Available)
                {
                    count = Available;
                }

                System.Buffer.BlockCopy(_buffer, _read, buffer, offset, count);

                _read += count;
                _available -= count;
            }

            return count;

        }

        public byte[] Read(int count)
        {
            if (count < 1)
            {
                throw new ArgumentException("The count must be greater than 0");
            }

            byte[] retVal = null;
            lock (SyncRoot)
            {
                // Nothing is consumed when fewer than count bytes are waiting.
                if (count > Available)
                {
                    throw new EndOfStreamException("The buffer does not have the specified number of bytes" + " . Use Pipe.Available property to determine the number of bytes which can be read");
                }

                retVal = new byte[count];
                System.Buffer.BlockCopy(_buffer, _read, retVal, 0, count);

                _read += count;
                _available -= count;
                
                return retVal;
            }
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotImplementedException();
        }

        public override void SetLength(long value)
        {
            throw new NotImplementedException();
        }

        public void SetBytes(int pos, byte[] b, int offset, int count)
        {
            lock (SyncRoot)
            {
                // pos counts from the first unread byte, so this overwrites queued bytes in place
                // and leaves _read, _write and _available unchanged.
                Buffer.BlockCopy(b, offset, _buffer, _read + pos, count);
            }
        }

    }
}
