/*
 * Exposes message-queue operations on a remote service as ordinary method calls. Every method
 * appends its own fixed path to the base URL, packs its arguments into named RestParameter objects
 * and hands them to RestServiceHelper.Call, returning whatever that helper deserializes. The
 * methods fall into families that differ only in the endpoint path and the extra filter they send:
 * a query object, a date, a sequence number, a wait time, a fetch type, or several queue names. No
 * argument is checked, defaulted or converted on this side, so nulls, zero counts and empty arrays
 * reach the server exactly as given. Apart from the base URL held by BaseRestService, the class
 * keeps no state. Nothing here enforces an order between calls, such as leasing a message before
 * renewing or completing it.
 */
using System.Net.Http;
using System.Collections.Generic;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.RESTServices;
using System;

namespace TorveNor.Data.Messaging
{
    /// <summary>
    /// Implements IMessageServerEndpoint by forwarding each call to the remote endpoint through
    /// RestServiceHelper. Callers that depend only on the interface can be given another
    /// implementation without changing their own code.
    /// </summary>
    public class MessageServerEndpointClient : BaseRestService, IMessageServerEndpoint
    {
        /// <summary>
        /// The base URL is handed to BaseRestService unchanged, and every method reads it back
        /// through ServiceBaseUrl. No trimming happens in this class, so if ServiceBaseUrl ends
        /// with a slash, each endpoint URL gets a doubled slash before API.
        /// </summary>
        public MessageServerEndpointClient(string baseUrlWithInstanceName)
            : base(baseUrlWithInstanceName)
        {
        }
        
    /// <summary>
    /// Sends the whole array in a single request as one parameter named message. The array is not
    /// split, so a large batch becomes one large call, and a null or empty array is forwarded as it
    /// is. The non-generic Call is used because no result is read back.
    /// </summary>
    public void PostMessages( AbstractUserContext context, MessageQueueMessage[] message)
    {
        // Worked example: if ServiceBaseUrl is X, this request goes to
        // X/API/MessageServerEndpoint/JS/PostMessages. Every method below follows the same pattern
        // with its own final segment, and that segment must match the server route exactly.
        string url = this.ServiceBaseUrl + "/API/MessageServerEndpoint/JS/PostMessages";
        // The quoted strings are the parameter names the server sees. Renaming a C# parameter
        // leaves them alone, but editing a string breaks the match with the server even though the
        // code still compiles.
        List<RestParameter> args = new List<RestParameter>();
        args.Add(new RestParameter("context", context));
        args.Add(new RestParameter("message", message));
        // Any exception raised by the helper is not caught here, so it reaches the caller of
        // PostMessages directly.
        RestServiceHelper.Call(url, args.ToArray());
    }

    /// <summary>
    /// Sends a MessageQueueQuery object along with the queue name, handler id and count. The query
    /// goes as a single parameter, so RestServiceHelper, not this method, decides how it is
    /// serialized.
    /// </summary>
    public MessageQueueMessage[] PopMessagesByQuery( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, MessageQueueQuery query)
    {
        string url = this.ServiceBaseUrl + "/API/MessageServerEndpoint/JS/PopMessagesByQuery";
        List<RestParameter> args = new List<RestParameter>();
        args.Add(new RestParameter("context", context));
        args.Add(new RestParameter("messageQueueName", messageQueueName));
        args.Add(new RestParameter("handlerId", handlerId));
        args.Add(new RestParameter("maxNumber", maxNumber));
        args.Add(new RestParameter("query", query));
        // The generic Call turns the response into MessageQueueMessage[]. Whether an empty result
        // arrives as an empty array or as null depends on that helper and the server, so callers
        // should be ready for both.
        return RestServiceHelper.Call<MessageQueueMessage[]>(url, args.ToArray());
    }

    /// <summary>
    /// The smallest form of the Pop family sends only the queue, the handler and the count.
    /// maxNumber is not range checked, so zero or a negative value goes to the server unchanged.
    /// </summary>
    public MessageQueueMessage[] PopMessages( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber)
    {
        string url = this.ServiceBaseUrl + "/API/MessageServerEndpoint/JS/PopMessages";
        List<RestParameter> args = new List<RestParameter>();
        args.Add(new RestParameter("context", context));
        args.Add(new RestParameter("messageQueueName", messageQueueName));
        args.Add(new RestParameter("handlerId", handlerId));
        args.Add(new RestParameter("maxNumber", maxNumber));
        return RestServiceHelper.Call<MessageQueueMessage[]>(url, args.ToArray());
    }

    /// <summary>
    /// The DateTime is forwarded exactly as given. This method does not convert it to UTC or local
    /// time, so the caller decides which clock the cutoff is expressed in.
    /// </summary>
    public MessageQueueMessage[] PopMessagesAfterDateTime( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, DateTime messagesAfterDateTime)
    {
        string url = this.ServiceBaseUrl + "/API/MessageServerEndpoint/JS/PopMessagesAfterDateTime";
        List<RestParameter> args = new List<RestParameter>();
        args.Add(new RestParameter("context", context));
        args.Add(new RestParameter("messageQueueName", messageQueueName));
        args.Add(new RestParameter("handlerId", handlerId));
        args.Add(new RestParameter("maxNumber", maxNumber));
        args.Add(new RestParameter("messagesAfterDateTime", messagesAfterDateTime));
        return RestServiceHelper.Call<MessageQueueMessage[]>(url, args.ToArray());
    }

    /// <summary>
    /// sequenceNumber is a long, so values beyond the int range pass through without loss. This
    /// class keeps no record of sequence numbers already returned, so the caller must track the
    /// value to send next.
    /// </summary>
    public MessageQueueMessage[] PopMessagesAfterSequence( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, long sequenceNumber)
    {
        string url = this.ServiceBaseUrl + "/API/MessageServerEndpoint/JS/PopMessagesAfterSequence";
        List<RestParameter> args = new List<RestParameter>();
        args.Add(new RestParameter("context", context));
        args.Add(new RestParameter("messageQueueName", messageQueueName));
        args.Add(new RestParameter("handlerId", handlerId));
        args.Add(new RestParameter("maxNumber", maxNumber));
        args.Add(new RestParameter("sequenceNumber", sequenceNumber));
        return RestServiceHelper.Call<MessageQueueMessage[]>(url, args.ToArray());
    }

    /// <summary>
    /// maxWaitTimeInSeconds is nullable, and a null is added to the list as it is rather than being
    /// replaced with a default. What a null wait means is left to the server. Because Call returns
    /// its result directly instead of a task, the calling thread waits until the reply arrives or
    /// the helper fails.
    /// </summary>
    public MessageQueueMessage[] PopWaitForMessages( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, int? maxWaitTimeInSeconds)
    {
        string url = this.ServiceBaseUrl + "/API/MessageServerEndpoint/JS/PopWaitForMessages";
        List<RestParameter> args = new List<RestParameter>();
        args.Add(new RestParameter("context", context));
        args.Add(new RestParameter("messageQueueName", messageQueueName));
        args.Add(new RestParameter("handlerId", handlerId));
        args.Add(new RestParameter("maxNumber", maxNumber));
        args.Add(new RestParameter("maxWaitTimeInSeconds", maxWaitTimeInSeconds));
        return RestServiceHelper.Call<MessageQueueMessage[]>(url, args.ToArray());
    }

    /// <summary>
    /// The Get family mirrors the Pop family argument for argument. On this side the two differ
    /// only in the endpoint path, so any difference in how they affect the queue comes from the
    /// server, not from this code.
    /// </summary>
    public MessageQueueMessage[] GetMessagesByQuery( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, MessageQueueQuery query)
    {
        string url = this.ServiceBaseUrl + "/API/MessageServerEndpoint/JS/GetMessagesByQuery";
        List<RestParameter> args = new List<RestParameter>();
        args.Add(new RestParameter("context", context));
        args.Add(new RestParameter("messageQueueName", messageQueueName));
        args.Add(new RestParameter("handlerId", handlerId));
        args.Add(new RestParameter("maxNumber", maxNumber));
        args.Add(new RestParameter("query", query));
        return RestServiceHelper.Call<MessageQueueMessage[]>(url, args.ToArray());
    }

    /// <summary>
    /// Takes the same four arguments as PopMessages but is sent to the GetMessages route. To add a
    /// route by copying one of these methods, change both the path segment and, where needed, the
    /// parameter name strings.
    /// </summary>
    public MessageQueueMessage[] GetMessages( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber)
    {
        string url = this.ServiceBaseUrl + "/API/MessageServerEndpoint/JS/GetMessages";
        List<RestParameter> args = new List<RestParameter>();
        args.Add(new RestParameter("context", context));
        args.Add(new RestParameter("messageQueueName", messageQueueName));
        args.Add(new RestParameter("handlerId", handlerId));
        args.Add(new RestParameter("maxNumber", maxNumber));
        return RestServiceHelper.Call<MessageQueueMessage[]>(url, args.ToArray());
    }

    /// <summary>
    /// Unlike the wait variants, this method sends no wait parameter. The request carries only the
    /// date cutoff along with context, queue, handler and count.
    /// </summary>
    public MessageQueueMessage[] GetMessagesAfterDateTime( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, DateTime messagesAfterDateTime)
    {
        string url = this.ServiceBaseUrl + "/API/MessageServerEndpoint/JS/GetMessagesAfterDateTime";
        List<RestParameter> args = new List<RestParameter>();
        args.Add(new RestParameter("context", context));
        args.Add(new RestParameter("messageQueueName", messageQueueName));
        args.Add(new RestParameter("handlerId", handlerId));
        args.Add(new RestParameter("maxNumber", maxNumber));
        args.Add(new RestParameter("messagesAfterDateTime", messagesAfterDateTime));
        return RestServiceHelper.Call<MessageQueueMessage[]>(url, args.ToArray());
    }

    /// <summary>
    /// Sends the sequence cutoff as a long together with context, queue, handler and count. A
    /// sequenceNumber of zero or below is forwarded as it is.
    /// </summary>
    public MessageQueueMessage[] GetMessagesAfterSequence( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, long sequenceNumber)
    {
        string url = this.ServiceBaseUrl + "/API/MessageServerEndpoint/JS/GetMessagesAfterSequence";
        List<RestParameter> args = new List<RestParameter>();
        args.Add(new RestParameter("context", context));
        args.Add(new RestParameter("messageQueueName", messageQueueName));
        args.Add(new RestParameter("handlerId", handlerId));
        args.Add(new RestParameter("maxNumber", maxNumber));
        args.Add(new RestParameter("sequenceNumber", sequenceNumber));
        return RestServiceHelper.Call<MessageQueueMessage[]>(url, args.ToArray());
    }

    /// <summary>
    /// Combines the basic Get request with a wait limit. For example, a value of 30 is sent as 30
    /// and a null is sent as null; neither is adjusted or capped here.
    /// </summary>
    public MessageQueueMessage[] GetWaitForMessages( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, int? maxWaitTimeInSeconds)
    {
        string url = this.ServiceBaseUrl + "/API/MessageServerEndpoint/JS/GetWaitForMessages";
        List<RestParameter> args = new List<RestParameter>();
        args.Add(new RestParameter("context", context));
        args.Add(new RestParameter("messageQueueName", messageQueueName));
        args.Add(new RestParameter("handlerId", handlerId));
        args.Add(new RestParameter("maxNumber", maxNumber));
        args.Add(new RestParameter("maxWaitTimeInSeconds", maxWaitTimeInSeconds));
        return RestServiceHelper.Call<MessageQueueMessage[]>(url, args.ToArray());
    }

    /// <summary>
    /// Carries both a wait limit and a date cutoff, with the wait added before the date as in the
    /// signature. Only the wait can be null; DateTime is a value type, so a date is always sent.
    /// </summary>
    public MessageQueueMessage[] GetWaitForMessagesAfterDateTime( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, int? maxWaitTimeInSeconds, DateTime messagesAfterDateTime)
    {
        string url = this.ServiceBaseUrl + "/API/MessageServerEndpoint/JS/GetWaitForMessagesAfterDateTime";
        List<RestParameter> args = new List<RestParameter>();
        args.Add(new RestParameter("context", context));
        args.Add(new RestParameter("messageQueueName", messageQueueName));
        args.Add(new RestParameter("handlerId", handlerId));
        args.Add(new RestParameter("maxNumber", maxNumber));
        args.Add(new RestParameter("maxWaitTimeInSeconds", maxWaitTimeInSeconds));
        args.Add(new RestParameter("messagesAfterDateTime", messagesAfterDateTime));
        return RestServiceHelper.Call<MessageQueueMessage[]>(url, args.ToArray());
    }

    /// <summary>
    /// The counterpart of the date variant, with a long sequence cutoff in place of the DateTime.
    /// Six parameters go out, the most of any Get method without a fetch type.
    /// </summary>
    public MessageQueueMessage[] GetWaitForMessagesAfterSequence( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, int? maxWaitTimeInSeconds, long sequenceNumber)
    {
        string url = this.ServiceBaseUrl + "/API/MessageServerEndpoint/JS/GetWaitForMessagesAfterSequence";
        List<RestParameter> args = new List<RestParameter>();
        args.Add(new RestParameter("context", context));
        args.Add(new RestParameter("messageQueueName", messageQueueName));
        args.Add(new RestParameter("handlerId", handlerId));
        args.Add(new RestParameter("maxNumber", maxNumber));
        args.Add(new RestParameter("maxWaitTimeInSeconds", maxWaitTimeInSeconds));
        args.Add(new RestParameter("sequenceNumber", sequenceNumber));
        return RestServiceHelper.Call<MessageQueueMessage[]>(url, args.ToArray());
    }

    /// <summary>
    /// The Lease family takes the same arguments as Get and Pop. RenewMessageLease,
    /// ReleaseMessageLease and CompleteMessageLease also send a handlerId, and this class does
    /// nothing to tie that value to the one sent here; any such check happens remotely or not at
    /// all.
    /// </summary>
    public MessageQueueMessage[] LeaseMessagesByQuery( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, MessageQueueQuery query)
    {
        string url = this.ServiceBaseUrl + "/API/MessageServerEndpoint/JS/LeaseMessagesByQuery";
        List<RestParameter> args = new List<RestParameter>();
        args.Add(new RestParameter("context", context));
        args.Add(new RestParameter("messageQueueName", messageQueueName));
        args.Add(new RestParameter("handlerId", handlerId));
        args.Add(new RestParameter("maxNumber", maxNumber));
        args.Add(new RestParameter("query", query));
        return RestServiceHelper.Call<MessageQueueMessage[]>(url, args.ToArray());
    }

    /// <summary>
    /// This class does not keep the returned messages. To renew, release or complete a lease later,
    /// the caller must supply the string id itself.
    /// </summary>
    public MessageQueueMessage[] LeaseMessages( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber)
    {
        string url = this.ServiceBaseUrl + "/API/MessageServerEndpoint/JS/LeaseMessages";
        List<RestParameter> args = new List<RestParameter>();
        args.Add(new RestParameter("context", context));
        args.Add(new RestParameter("messageQueueName", messageQueueName));
        args.Add(new RestParameter("handlerId", handlerId));
        args.Add(new RestParameter("maxNumber", maxNumber));
        return RestServiceHelper.Call<MessageQueueMessage[]>(url, args.ToArray());
    }

    /// <summary>
    /// A date-filtered lease. The DateTime is forwarded unchanged, as in the Pop and Get date
    /// variants.
    /// </summary>
    public MessageQueueMessage[] LeaseMessagesAfterDateTime( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, DateTime messagesAfterDateTime)
    {
        string url = this.ServiceBaseUrl + "/API/MessageServerEndpoint/JS/LeaseMessagesAfterDateTime";
        List<RestParameter> args = new List<RestParameter>();
        args.Add(new RestParameter("context", context));
        args.Add(new RestParameter("messageQueueName", messageQueueName));
        args.Add(new RestParameter("handlerId", handlerId));
        args.Add(new RestParameter("maxNumber", maxNumber));
        args.Add(new RestParameter("messagesAfterDateTime", messagesAfterDateTime));
        return RestServiceHelper.Call<MessageQueueMessage[]>(url, args.ToArray());
    }

    /// <summary>
    /// A sequence-filtered lease. The long goes out under the name sequenceNumber, the same name
    /// the Pop and Get sequence variants use, so the server sees one parameter name across all
    /// three families.
    /// </summary>
    public MessageQueueMessage[] LeaseMessagesAfterSequence( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, long sequenceNumber)
    {
        string url = this.ServiceBaseUrl + "/API/MessageServerEndpoint/JS/LeaseMessagesAfterSequence";
        List<RestParameter> args = new List<RestParameter>();
        args.Add(new RestParameter("context", context));
        args.Add(new RestParameter("messageQueueName", messageQueueName));
        args.Add(new RestParameter("handlerId", handlerId));
        args.Add(new RestParameter("maxNumber", maxNumber));
        args.Add(new RestParameter("sequenceNumber", sequenceNumber));
        return RestServiceHelper.Call<MessageQueueMessage[]>(url, args.ToArray());
    }

    /// <summary>
    /// A waiting lease. A null maxWaitTimeInSeconds is sent rather than left out, so the parameter
    /// array always has five entries.
    /// </summary>
    public MessageQueueMessage[] LeaseWaitForMessages( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, int? maxWaitTimeInSeconds)
    {
        string url = this.ServiceBaseUrl + "/API/MessageServerEndpoint/JS/LeaseWaitForMessages";
        List<RestParameter> args = new List<RestParameter>();
        args.Add(new RestParameter("context", context));
        args.Add(new RestParameter("messageQueueName", messageQueueName));
        args.Add(new RestParameter("handlerId", handlerId));
        args.Add(new RestParameter("maxNumber", maxNumber));
        args.Add(new RestParameter("maxWaitTimeInSeconds", maxWaitTimeInSeconds));
        return RestServiceHelper.Call<MessageQueueMessage[]>(url, args.ToArray());
    }

    /// <summary>
    /// Sends six entries: context, queue, handler and count, then the nullable wait, then the date
    /// cutoff.
    /// </summary>
    public MessageQueueMessage[] LeaseWaitForMessagesAfterDateTime( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, int? maxWaitTimeInSeconds, DateTime messagesAfterDateTime)
    {
        string url = this.ServiceBaseUrl + "/API/MessageServerEndpoint/JS/LeaseWaitForMessagesAfterDateTime";
        List<RestParameter> args = new List<RestParameter>();
        args.Add(new RestParameter("context", context));
        args.Add(new RestParameter("messageQueueName", messageQueueName));
        args.Add(new RestParameter("handlerId", handlerId));
        args.Add(new RestParameter("maxNumber", maxNumber));
        args.Add(new RestParameter("maxWaitTimeInSeconds", maxWaitTimeInSeconds));
        args.Add(new RestParameter("messagesAfterDateTime", messagesAfterDateTime));
        return RestServiceHelper.Call<MessageQueueMessage[]>(url, args.ToArray());
    }

    /// <summary>
    /// Same shape as the date variant, with a long sequence in place of the DateTime. Neither the
    /// wait nor the sequence is validated before the request.
    /// </summary>
    public MessageQueueMessage[] LeaseWaitForMessagesAfterSequence( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, int? maxWaitTimeInSeconds, long sequenceNumber)
    {
        string url = this.ServiceBaseUrl + "/API/MessageServerEndpoint/JS/LeaseWaitForMessagesAfterSequence";
        List<RestParameter> args = new List<RestParameter>();
        args.Add(new RestParameter("context", context));
        args.Add(new RestParameter("messageQueueName", messageQueueName));
        args.Add(new RestParameter("handlerId", handlerId));
        args.Add(new RestParameter("maxNumber", maxNumber));
        args.Add(new RestParameter("maxWaitTimeInSeconds", maxWaitTimeInSeconds));
        args.Add(new RestParameter("sequenceNumber", sequenceNumber));
        return RestServiceHelper.Call<MessageQueueMessage[]>(url, args.ToArray());
    }

    /// <summary>
    /// The lease maintenance calls send the queue name, handler id and message id and read back no
    /// result. A caller can only see whether the helper returns or throws.
    /// </summary>
    public void RenewMessageLease( AbstractUserContext context, string messageQueueName, string handlerId, string id)
    {
        string url = this.ServiceBaseUrl + "/API/MessageServerEndpoint/JS/RenewMessageLease";
        List<RestParameter> args = new List<RestParameter>();
        args.Add(new RestParameter("context", context));
        args.Add(new RestParameter("messageQueueName", messageQueueName));
        args.Add(new RestParameter("handlerId", handlerId));
        args.Add(new RestParameter("id", id));
        RestServiceHelper.Call(url, args.ToArray());
    }

    /// <summary>
    /// Identical in shape to RenewMessageLease; only the route differs. Putting the wrong path here
    /// would still compile and would send a valid-looking request to the other action.
    /// </summary>
    public void ReleaseMessageLease( AbstractUserContext context, string messageQueueName, string handlerId, string id)
    {
        string url = this.ServiceBaseUrl + "/API/MessageServerEndpoint/JS/ReleaseMessageLease";
        List<RestParameter> args = new List<RestParameter>();
        args.Add(new RestParameter("context", context));
        args.Add(new RestParameter("messageQueueName", messageQueueName));
        args.Add(new RestParameter("handlerId", handlerId));
        args.Add(new RestParameter("id", id));
        RestServiceHelper.Call(url, args.ToArray());
    }

    /// <summary>
    /// The third lease call, with the same four arguments. Nothing here prevents a call after
    /// ReleaseMessageLease or a second call for the same id; any such case is decided by the
    /// server.
    /// </summary>
    public void CompleteMessageLease( AbstractUserContext context, string messageQueueName, string handlerId, string id)
    {
        string url = this.ServiceBaseUrl + "/API/MessageServerEndpoint/JS/CompleteMessageLease";
        List<RestParameter> args = new List<RestParameter>();
        args.Add(new RestParameter("context", context));
        args.Add(new RestParameter("messageQueueName", messageQueueName));
        args.Add(new RestParameter("handlerId", handlerId));
        args.Add(new RestParameter("id", id));
        RestServiceHelper.Call(url, args.ToArray());
    }

    /// <summary>
    /// The only method that sends no handlerId. It identifies the message by queue name and message
    /// id alone, and Call&lt;bool&gt; converts the reply into a bool.
    /// </summary>
    public bool IsMessageLeased( AbstractUserContext context, string messageQueueName, string id)
    {
        string url = this.ServiceBaseUrl + "/API/MessageServerEndpoint/JS/IsMessageLeased";
        List<RestParameter> args = new List<RestParameter>();
        args.Add(new RestParameter("context", context));
        args.Add(new RestParameter("messageQueueName", messageQueueName));
        args.Add(new RestParameter("id", id));
        return RestServiceHelper.Call<bool>(url, args.ToArray());
    }

    /// <summary>
    /// The WithFetchType methods add a MessageFetchType value right after maxNumber. The enum goes
    /// as one parameter, and RestServiceHelper decides how it is encoded on the wire.
    /// </summary>
    public MessageQueueMessage[] GetMessagesByQueryWithFetchType( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, MessageFetchType fetchType, MessageQueueQuery query)
    {
        string url = this.ServiceBaseUrl + "/API/MessageServerEndpoint/JS/GetMessagesByQueryWithFetchType";
        List<RestParameter> args = new List<RestParameter>();
        args.Add(new RestParameter("context", context));
        args.Add(new RestParameter("messageQueueName", messageQueueName));
        args.Add(new RestParameter("handlerId", handlerId));
        args.Add(new RestParameter("maxNumber", maxNumber));
        args.Add(new RestParameter("fetchType", fetchType));
        args.Add(new RestParameter("query", query));
        return RestServiceHelper.Call<MessageQueueMessage[]>(url, args.ToArray());
    }

    /// <summary>
    /// The basic Get request plus a fetch type, five parameters in all. Like the count, the
    /// fetchType value is forwarded without any check against a set of allowed values.
    /// </summary>
    public MessageQueueMessage[] GetMessagesWithFetchType( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, MessageFetchType fetchType)
    {
        string url = this.ServiceBaseUrl + "/API/MessageServerEndpoint/JS/GetMessagesWithFetchType";
        List<RestParameter> args = new List<RestParameter>();
        args.Add(new RestParameter("context", context));
        args.Add(new RestParameter("messageQueueName", messageQueueName));
        args.Add(new RestParameter("handlerId", handlerId));
        args.Add(new RestParameter("maxNumber", maxNumber));
        args.Add(new RestParameter("fetchType", fetchType));
        return RestServiceHelper.Call<MessageQueueMessage[]>(url, args.ToArray());
    }

    /// <summary>
    /// Adds the fetch type before the date cutoff. The DateTime again goes out unconverted, as in
    /// the date variants that have no fetch type.
    /// </summary>
    public MessageQueueMessage[] GetMessagesAfterDateTimeWithFetchType( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, MessageFetchType fetchType, DateTime messagesAfterDateTime)
    {
        string url = this.ServiceBaseUrl + "/API/MessageServerEndpoint/JS/GetMessagesAfterDateTimeWithFetchType";
        List<RestParameter> args = new List<RestParameter>();
        args.Add(new RestParameter("context", context));
        args.Add(new RestParameter("messageQueueName", messageQueueName));
        args.Add(new RestParameter("handlerId", handlerId));
        args.Add(new RestParameter("maxNumber", maxNumber));
        args.Add(new RestParameter("fetchType", fetchType));
        args.Add(new RestParameter("messagesAfterDateTime", messagesAfterDateTime));
        return RestServiceHelper.Call<MessageQueueMessage[]>(url, args.ToArray());
    }

    /// <summary>
    /// Adds the fetch type before the long sequence cutoff, sent under the same sequenceNumber name
    /// as in the other sequence variants.
    /// </summary>
    public MessageQueueMessage[] GetMessagesAfterSequenceWithFetchType( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, MessageFetchType fetchType, long sequenceNumber)
    {
        string url = this.ServiceBaseUrl + "/API/MessageServerEndpoint/JS/GetMessagesAfterSequenceWithFetchType";
        List<RestParameter> args = new List<RestParameter>();
        args.Add(new RestParameter("context", context));
        args.Add(new RestParameter("messageQueueName", messageQueueName));
        args.Add(new RestParameter("handlerId", handlerId));
        args.Add(new RestParameter("maxNumber", maxNumber));
        args.Add(new RestParameter("fetchType", fetchType));
        args.Add(new RestParameter("sequenceNumber", sequenceNumber));
        return RestServiceHelper.Call<MessageQueueMessage[]>(url, args.ToArray());
    }

    /// <summary>
    /// A waiting Get request with a fetch type. In this family the wait comes after fetchType, the
    /// reverse of where a filter sits relative to the wait in the plain wait variants, so keep the
    /// argument order in mind when calling.
    /// </summary>
    public MessageQueueMessage[] GetWaitForMessagesWithFetchType( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, MessageFetchType fetchType, int? maxWaitTimeInSeconds)
    {
        string url = this.ServiceBaseUrl + "/API/MessageServerEndpoint/JS/GetWaitForMessagesWithFetchType";
        List<RestParameter> args = new List<RestParameter>();
        args.Add(new RestParameter("context", context));
        args.Add(new RestParameter("messageQueueName", messageQueueName));
        args.Add(new RestParameter("handlerId", handlerId));
        args.Add(new RestParameter("maxNumber", maxNumber));
        args.Add(new RestParameter("fetchType", fetchType));
        args.Add(new RestParameter("maxWaitTimeInSeconds", maxWaitTimeInSeconds));
        return RestServiceHelper.Call<MessageQueueMessage[]>(url, args.ToArray());
    }

    /// <summary>
    /// The InMultiple variants replace the single queue name with a string array sent under
    /// messageQueueNames. One request carries all of the listed names rather than one request per
    /// queue, and a null or empty array is not checked here.
    /// </summary>
    public MessageQueueMessage[] GetWaitForMessagesInMultipleWithFetchType( AbstractUserContext context, string[] messageQueueNames, string handlerId, int maxNumber, MessageFetchType fetchType, int? maxWaitTimeInSeconds)
    {
        string url = this.ServiceBaseUrl + "/API/MessageServerEndpoint/JS/GetWaitForMessagesInMultipleWithFetchType";
        List<RestParameter> args = new List<RestParameter>();
        args.Add(new RestParameter("context", context));
        // The wire name is plural, messageQueueNames, unlike the singular messageQueueName used
        // elsewhere. Using the singular string here would not match the server's parameter name.
        args.Add(new RestParameter("messageQueueNames", messageQueueNames));
        args.Add(new RestParameter("handlerId", handlerId));
        args.Add(new RestParameter("maxNumber", maxNumber));
        args.Add(new RestParameter("fetchType", fetchType));
        args.Add(new RestParameter("maxWaitTimeInSeconds", maxWaitTimeInSeconds));
        return RestServiceHelper.Call<MessageQueueMessage[]>(url, args.ToArray());
    }

    /// <summary>
    /// Sends seven parameters: context, queue, handler and count, then the fetch type, the nullable
    /// wait and the date cutoff, in that order.
    /// </summary>
    public MessageQueueMessage[] GetWaitForMessagesAfterDateTimeWithFetchType( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, MessageFetchType fetchType, int? maxWaitTimeInSeconds, DateTime messagesAfterDateTime)
    {
        string url = this.ServiceBaseUrl + "/API/MessageServerEndpoint/JS/GetWaitForMessagesAfterDateTimeWithFetchType";
        List<RestParameter> args = new List<RestParameter>();
        args.Add(new RestParameter("context", context));
        args.Add(new RestParameter("messageQueueName", messageQueueName));
        args.Add(new RestParameter("handlerId", handlerId));
        args.Add(new RestParameter("maxNumber", maxNumber));
        args.Add(new RestParameter("fetchType", fetchType));
        args.Add(new RestParameter("maxWaitTimeInSeconds", maxWaitTimeInSeconds));
        args.Add(new RestParameter("messagesAfterDateTime", messagesAfterDateTime));
        return RestServiceHelper.Call<MessageQueueMessage[]>(url, args.ToArray());
    }

    /// <summary>
    /// Same seven-parameter shape as the single-queue date variant, but with the queue-name array.
    /// The same date cutoff is sent once for the whole request.
    /// </summary>
    public MessageQueueMessage[] GetWaitForMessagesInMultipleAfterDateTimeWithFetchType( AbstractUserContext context, string[] messageQueueNames, string handlerId, int maxNumber, MessageFetchType fetchType, int? maxWaitTimeInSeconds, DateTime messagesAfterDateTime)
    {
        string url = this.ServiceBaseUrl + "/API/MessageServerEndpoint/JS/GetWaitForMessagesInMultipleAfterDateTimeWithFetchType";
        List<RestParameter> args = new List<RestParameter>();
        args.Add(new RestParameter("context", context));
        args.Add(new RestParameter("messageQueueNames", messageQueueNames));
        args.Add(new RestParameter("handlerId", handlerId));
        args.Add(new RestParameter("maxNumber", maxNumber));
        args.Add(new RestParameter("fetchType", fetchType));
        args.Add(new RestParameter("maxWaitTimeInSeconds", maxWaitTimeInSeconds));
        args.Add(new RestParameter("messagesAfterDateTime", messagesAfterDateTime));
        return RestServiceHelper.Call<MessageQueueMessage[]>(url, args.ToArray());
    }

    /// <summary>
    /// The single-queue waiting variant with a fetch type and a long sequence cutoff. Seven
    /// parameters are forwarded unchanged.
    /// </summary>
    public MessageQueueMessage[] GetWaitForMessagesAfterSequenceWithFetchType( AbstractUserContext context, string messageQueueName, string handlerId, int maxNumber, MessageFetchType fetchType, int? maxWaitTimeInSeconds, long sequenceNumber)
    {
        string url = this.ServiceBaseUrl + "/API/MessageServerEndpoint/JS/GetWaitForMessagesAfterSequenceWithFetchType";
        List<RestParameter> args = new List<RestParameter>();
        args.Add(new RestParameter("context", context));
        args.Add(new RestParameter("messageQueueName", messageQueueName));
        args.Add(new RestParameter("handlerId", handlerId));
        args.Add(new RestParameter("maxNumber", maxNumber));
        args.Add(new RestParameter("fetchType", fetchType));
        args.Add(new RestParameter("maxWaitTimeInSeconds", maxWaitTimeInSeconds));
        args.Add(new RestParameter("sequenceNumber", sequenceNumber));
        return RestServiceHelper.Call<MessageQueueMessage[]>(url, args.ToArray());
    }

    /// <summary>
    /// The multi-queue form with a sequence cutoff. Only one sequenceNumber is sent for all the
    /// listed queues, so a caller that needs a separate cutoff per queue has to make separate
    /// calls.
    /// </summary>
    public MessageQueueMessage[] GetWaitForMessagesInMultipleAfterSequenceWithFetchType( AbstractUserContext context, string[] messageQueueNames, string handlerId, int maxNumber, MessageFetchType fetchType, int? maxWaitTimeInSeconds, long sequenceNumber)
    {
        string url = this.ServiceBaseUrl + "/API/MessageServerEndpoint/JS/GetWaitForMessagesInMultipleAfterSequenceWithFetchType";
        List<RestParameter> args = new List<RestParameter>();
        args.Add(new RestParameter("context", context));
        args.Add(new RestParameter("messageQueueNames", messageQueueNames));
        args.Add(new RestParameter("handlerId", handlerId));
        args.Add(new RestParameter("maxNumber", maxNumber));
        args.Add(new RestParameter("fetchType", fetchType));
        args.Add(new RestParameter("maxWaitTimeInSeconds", maxWaitTimeInSeconds));
        args.Add(new RestParameter("sequenceNumber", sequenceNumber));
        return RestServiceHelper.Call<MessageQueueMessage[]>(url, args.ToArray());
    }
    }

}
