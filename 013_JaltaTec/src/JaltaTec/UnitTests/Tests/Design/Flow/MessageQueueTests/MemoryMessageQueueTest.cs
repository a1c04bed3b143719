/*
 * These tests exercise the in-memory MemoryMessageQueue: pushing messages by id, fetching them by
 * peek or lock, releasing, completing and renewing locks, pickup handlers, and lock expiry. Each
 * test builds its own queue. The TimeSpan given to the constructor acts here as the lock lease
 * length, and the timing tests size their Thread.Sleep calls against it. Every fetch and lease
 * call passes the same "testme" string, and messages are addressed by the id given to PushMessage.
 * The tests that expect an exception let only FrameworkAssertion through, so a queue exception
 * counts as a pass while a failed assertion still fails the test.
 */
using System;
using System.Threading;
using TorveNor.Data.Messaging;
using TorveNor.Data.Messaging.Implementations;
using TorveNor.Utilities.FrameworkUnitTests;
using System.Text;

namespace JaltaTec.UnitTests.Tests.Design.Flow.MessageQueueTests
{
    public class MemoryMessageQueueTest : IUnitTest
    {
        public void PostMessage()
        {
            MemoryMessageQueue queue = new MemoryMessageQueue("test", TimeSpan.FromMinutes(1));
            queue.PushMessage("1", Encoding.UTF8.GetBytes("test"));
            // A peek returns the message without locking it, which is why the lock fetch just
            // after still gets it.
            MessageQueueMessage result = queue.GetMessage("testme", MessageFetchType.PeekMessage, false);
            
            FrameworkUnitTestAssertion.Assert(result != null, "message should be there");
            FrameworkUnitTestAssertion.Assert(result.Id == "1", "message should have id of one");

            result = queue.GetMessage("testme", MessageFetchType.LockMessage, false);
            FrameworkUnitTestAssertion.Assert(result != null, "message should be there");
            FrameworkUnitTestAssertion.Assert(result.Id == "1", "message should have id of one");

            // While the first lock is held, a second lock fetch gets null rather than the same
            // message.
            result = queue.GetMessage("testme", MessageFetchType.LockMessage, false);
            FrameworkUnitTestAssertion.Assert(result == null, "message should not be served because it is locked");

            // Releasing the lease makes the message available to be locked again.
            queue.ReleaseMessageLease("testme", "1");
            result = queue.GetMessage("testme", MessageFetchType.LockMessage, false);
            FrameworkUnitTestAssertion.Assert(result != null, "message should be there");
            FrameworkUnitTestAssertion.Assert(result.Id == "1", "message should have id of one");
            // After completion, the next lock fetch returns null.
            queue.CompleteMessageLease("testme",  "1");

            result = queue.GetMessage("testme", MessageFetchType.LockMessage, false);
            FrameworkUnitTestAssertion.Assert(result == null, "message should not be served because it is locked");
        }

        public void PostMessageWithDuplicateId()
        {
            MemoryMessageQueue queue = new MemoryMessageQueue("test", TimeSpan.FromMinutes(1));
            queue.PushMessage("1", Encoding.UTF8.GetBytes("test"));
            try
            {
                queue.PushMessage("1", Encoding.UTF8.GetBytes("test"));
                FrameworkUnitTestAssertion.AssertAlways("should have thrown exception");
            }
            catch ( Exception e )
            {
                // Rethrowing FrameworkAssertion keeps the failure from the line above from being
                // swallowed; any other exception, which is what a duplicate push should raise,
                // counts as a pass.
                if ( e is FrameworkAssertion )
                    throw;
            }
        }

        public void PostMessageWithNoContent()
        {
            MemoryMessageQueue queue = new MemoryMessageQueue("test", TimeSpan.FromMinutes(1));
            try
            {
                // The cast gives the null a byte[] type for the call; the push is expected to
                // reject missing content with an exception.
                queue.PushMessage("1", (byte[])null);
                FrameworkUnitTestAssertion.AssertAlways("should have thrown exception");
            }
            catch (Exception e)
            {
                if (e is FrameworkAssertion)
                    throw;
            }
        }

        /// <summary>
        /// Pickup handler that asks for peek delivery and keeps the last message handed to it in
        /// Result, so a test can check delivery afterward.
        /// </summary>
        class TestMe : IMessagePickupHandler
        {
            public string Id { get { return "test"; } }
            public MessageFetchType FetchType { get { return MessageFetchType.PeekMessage; } }
            public void HandleMessage(IMessageQueue messageQueue, MessageQueueMessage message)
            {
                Result = message;
            }
            public MessageQueueMessage Result { get; set; }
        }

        public void PostMessageWithRegisteredHandler()
        {
            MemoryMessageQueue queue = new MemoryMessageQueue("test", TimeSpan.FromMinutes(1));
            TestMe test = new TestMe();
            queue.AddPickupHandler(test);

            queue.PushMessage("1", Encoding.UTF8.GetBytes("test"));
            // Result is read right after one Thread.Yield, so the test passes only if the handler
            // has already run by then, whether during PushMessage or on another thread.
            Thread.Yield();
            FrameworkUnitTestAssertion.Assert(test.Result != null, "should have gotten message");
            FrameworkUnitTestAssertion.Assert(test.Result.Id == "1", "should have gotten message number 1");
        }

        public void RenewMessageLease()
        {
            // One-second lease, renewed every 0.25 s: the six sleeps before the second lock fetch
            // add up to 1.5 s, longer than one lease, so the message stays locked only because the
            // renewals keep extending it.
            MemoryMessageQueue queue = new MemoryMessageQueue("test", TimeSpan.FromSeconds(1));
            queue.PushMessage("1", Encoding.UTF8.GetBytes("test"));

            MessageQueueMessage result = queue.GetMessage("testme", MessageFetchType.LockMessage, false);
            FrameworkUnitTestAssertion.Assert(queue.IsMessageLocked("1"), "Message should be locked - 1");

            Thread.Sleep(TimeSpan.FromSeconds(0.25));
            queue.RenewMessageLease("testme","1");
            Thread.Sleep(TimeSpan.FromSeconds(0.25));
            queue.RenewMessageLease("testme", "1" );
            Thread.Sleep(TimeSpan.FromSeconds(0.25));
            queue.RenewMessageLease("testme", "1" );

            FrameworkUnitTestAssertion.Assert(queue.IsMessageLocked("1"), "Message should be locked - 2");
            Thread.Sleep(TimeSpan.FromSeconds(0.25));

            queue.RenewMessageLease("testme", "1" );
            FrameworkUnitTestAssertion.Assert(queue.IsMessageLocked("1"), "Message should be locked - 3");
            
            Thread.Sleep(TimeSpan.FromSeconds(0.25));

            queue.RenewMessageLease("testme", "1" );
            FrameworkUnitTestAssertion.Assert(queue.IsMessageLocked("1"), "Message should be locked - 4");
            Thread.Sleep(TimeSpan.FromSeconds(0.25));

            queue.RenewMessageLease("testme", "1" );
            FrameworkUnitTestAssertion.Assert(queue.IsMessageLocked("1"), "Message should be locked - 5");

            result = queue.GetMessage("testme", MessageFetchType.LockMessage, false);
            FrameworkUnitTestAssertion.Assert(result == null, "Message should be null");
            
            // The last renewal was at about 1.5 s; sleeping 1.25 s more puts the message 1.25 s
            // past that renewal, beyond the 1 s lease, so it must be unlocked.
            Thread.Sleep(TimeSpan.FromSeconds(1.25));
            FrameworkUnitTestAssertion.Assert(queue.IsMessageLocked("1") == false, "Message should not be locked - 6");

            result = queue.GetMessage("testme", MessageFetchType.LockMessage, false);
            FrameworkUnitTestAssertion.Assert(result != null, "Message should not be null");
        }

        public void MessagesAreCleanedUpAfterLeasePeriod()
        {
            // Half-second lease: after a 1 s sleep with no renewal, the lock has lapsed and the
            // same message can be locked and served again.
            MemoryMessageQueue queue = new MemoryMessageQueue("test", TimeSpan.FromSeconds(.5));
            queue.PushMessage("1", Encoding.UTF8.GetBytes("test"));

            MessageQueueMessage result = queue.GetMessage("testme", MessageFetchType.LockMessage, false);
            result = queue.GetMessage("testme", MessageFetchType.LockMessage, false);
            FrameworkUnitTestAssertion.Assert(result == null, "Message should be null");
            Thread.Sleep(TimeSpan.FromSeconds(1));

            result = queue.GetMessage("testme", MessageFetchType.LockMessage, false);
            FrameworkUnitTestAssertion.Assert(result != null, "Message should be not null");

        }
    }
}
