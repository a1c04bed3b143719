/*
 * Holds a client id and a non-empty byte payload for copy-paste, and raises Expired when the
 * object is disposed or finalized. The callback passed to the constructor is the initial
 * subscriber, so the owner learns when the data goes away. Every Dispose call raises Expired
 * again, because nothing records that disposal already happened. A finalized instance raises
 * Expired from the finalizer thread.
 */
using System;

namespace TorveNor.Design.Flow.Service
{
    public sealed class DisposableCopyPasteData : IDisposable
    {
        public string ClientId { get; private set; }

        public byte[] Data { get; private set; }

        public DisposableCopyPasteData(string clientId, byte[] data, Action<DisposableCopyPasteData> expireAction)
        {
            // A whitespace-only client id is rejected the same way as null, with
            // ArgumentNullException.
            if (string.IsNullOrWhiteSpace(clientId))
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            // An empty array throws ArgumentNullException too, not ArgumentException.
            if (data == null || data.Length == 0)
            {
                throw new ArgumentNullException(nameof(data));
            }

            // The expireAction argument is subscribed to Expired.
            this.ClientId = clientId;
            this.Data = data;
            // A null expireAction adds no handler, and OnExpired then does nothing.
            this.Expired += expireAction;
        }

        public event Action<DisposableCopyPasteData> Expired; 
        private void OnExpired()
        {
            if (this.Expired != null) 
                this.Expired(this);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs only for instances never passed to Dispose, because Dispose suppresses
        /// finalization.
        /// </summary>
        ~DisposableCopyPasteData()
        {
            this.Dispose(false);
        }

        private void Dispose(bool disposing)
        {
            this.OnExpired();
        }
    }
}
