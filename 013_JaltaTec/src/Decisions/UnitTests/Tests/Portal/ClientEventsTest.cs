/*
 * Checks that a client event reaches only the hub session that registered for it. Two connections
 * are opened with fresh session ids, and only the first session is registered for TestEvent. Both
 * connections then listen on publishEvents, the event is sent, and after a fixed wait each flag
 * shows whether its session saw the event. The finally block disposes whichever connections were
 * started.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Net.Sockets;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.ServiceLayer.Services.ClientEvents;
using System.Threading;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;

namespace Decisions.UnitTests.Tests.Portal {
    public class ClientEventsTest : IUnitTest {

        /// <summary>
        /// The session id travels as the clientEventSessionId query value, tying the socket to that
        /// session; a failed start throws out of the awaited call.
        /// </summary>
        private async Task<HubConnection> BuildAndStartConnection(string clientEventSessionId) {
            HubConnection connection = new HubConnectionBuilder()
               .WithUrl(Settings.GetSettings().PortalBaseUrl + "/events?clientEventSessionId=" + clientEventSessionId)
               .Build();

            await connection.StartAsync();

            return connection;
        }

        public void SendEventTest () {
            // These are declared outside try so finally can dispose them; a null one never
            // finished starting.
            HubConnection firstConnection = null, secondConnection = null;
            try {
                PasswordCredentialsUserContext firstUserContext = new PasswordCredentialsUserContext() {
                    UserID = "admin@example.com",
                    Password = "<password>",
                    ClientEventSessionId = Guid.NewGuid().ToString()
                };
                // This is the same user with a different session id, so any difference in delivery
                // comes from session registration alone.
                PasswordCredentialsUserContext secondUserContext = new PasswordCredentialsUserContext() {
                    UserID = "admin@example.com",
                    Password = "<password>",
                    ClientEventSessionId = Guid.NewGuid().ToString()
                };

                // make two connections to test cross-session event communication
                firstConnection = BuildAndStartConnection(firstUserContext.ClientEventSessionId).GetAwaiter().GetResult();
                secondConnection = BuildAndStartConnection(secondUserContext.ClientEventSessionId).GetAwaiter().GetResult();

                // regsiter first connection for test event
                ClientEventsService.Instance.RegisterForEvent(firstUserContext, firstUserContext.ClientEventSessionId, "TestEvent");

                bool eventReceivedForFirstUser = false;
                firstConnection.On<DataPair[]>("publishEvents", (events) => {
                    // The flag is reassigned on every batch, so a later batch without TestEvent
                    // sets it back to false.
                    eventReceivedForFirstUser = events.Any(ev => ev.Name == "TestEvent");                                        
                });

                bool eventReceivedForSecondUser = false;
                secondConnection.On<DataPair[]>("publishEvents", (events) => {
                    eventReceivedForSecondUser = events.Any(ev => ev.Name == "TestEvent");                                        
                });

                ClientEventsService.SendEvent("TestEvent", new TestEventData());

                // The asserts read the flags as they stand after this wait, so a delivery slower
                // than five seconds fails the first assert.
                Thread.Sleep(5 * 1000); // wait for socket to propagate the event

                FrameworkUnitTestAssertion.Assert(eventReceivedForFirstUser, "Event is not received by first user.");
                FrameworkUnitTestAssertion.Assert(!eventReceivedForSecondUser, "Event is received by second user when event is not subscribed.");
            }
            finally {
                // Disposal is awaited synchronously because the test method is not async.
                if (firstConnection != null)
                    firstConnection.DisposeAsync().GetAwaiter().GetResult();
                if (secondConnection != null)
                    secondConnection.DisposeAsync().GetAwaiter().GetResult();
            }
        }
    }

    /// <summary>
    /// The payload is empty; the handlers match on the event name only.
    /// </summary>
    public class TestEventData : IPlatformEvent { }
}
