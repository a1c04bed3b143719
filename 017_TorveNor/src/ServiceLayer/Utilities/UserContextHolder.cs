/*
 * Tracks the user context in effect for the current async flow as a stack, plus a root context and
 * an optional forced root, each held in an AsyncLocal slot. Register validates the context's
 * account, applies the IP check on the first entry, pushes the context and returns a disposable
 * wrapper whose disposal unregisters it. GetCurrent reads the top of the stack and falls back to
 * the root once the stack is empty. A log enricher stamps log events with the current context's
 * session data.
 */
#nullable enable

using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Utilities.Logging;
using TorveNor.Utilities.Profiler;
using Serilog.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;

namespace TorveNor.ServiceLayer.Utilities
{
    /// <summary>
    /// Handles a stack of user contexts.  Should only need to store/handle the top one usually but 
    /// we use the stack as a fallback incase we ever need to re-checkout the private user context to do 
    /// something.
    /// 
    /// Also, we may use the stack to verify ports and querying ability in the feature.     
    /// </summary>
    public static class UserContextHolder
    {
        private static readonly Log LOG = new Log("Security");

        /// <summary>
        /// An AsyncLocal value flows into child tasks, but a value set inside a child does not flow
        /// back to its caller. The stack is therefore replaced as a whole rather than changed in
        /// place, so a push in a child never changes what the parent sees.
        /// </summary>
        private static readonly AsyncLocal<ImmutableStack<AbstractUserContext>> _stack = new AsyncLocal<ImmutableStack<AbstractUserContext>>();
        private static readonly AsyncLocal<AbstractUserContext> _rootContext = new AsyncLocal<AbstractUserContext>();
        private static readonly AsyncLocal<AbstractUserContext?> _forcedRoot = new AsyncLocal<AbstractUserContext?>();

        static UserContextHolder()
        {
            // Runs once, before the class is first used, so every log event carries the session
            // id, client session id and studio flag of whatever context is current.
            DecisionsLoggingEnrichers.RegisterEnricher(new UserContextLogEnricher());
        }

        private class UserContextLogEnricher : ILogEnricher
        {
            public IEnumerable<DataPair> GetData(LogEvent ev)
            {
                AbstractUserContext? context = GetCurrent();
                if (context == null)
                    yield break;

                yield return new DataPair("SessionId", context.SessionId);
                yield return new DataPair("ClientSessionId", context.ClientEventSessionId);
                yield return new DataPair("IsStudio", context.StudioPortal);
            }
        }

        private static ImmutableStack<AbstractUserContext> Stack
        {
            // An unset slot yields a fresh empty stack that is not stored; only the setter writes
            // the slot.
            get => _stack.Value ?? new();
            set => _stack.Value = value;
        }

        public static AbstractUserContext? GetCurrent()
        {
            // Example: after Register(A) and then UnRegister(A), the stack is empty and this
            // returns A, because the root context still holds it.
            return Stack.Peek(ifMissing: _rootContext.Value);
        }

        public static AbstractUserContext? GetRootUserContext()
        {
            if (_forcedRoot.Value != null)
                return _forcedRoot.Value;

            // The forced root wins. Otherwise the root is filled lazily from the top of the stack,
            // and it stays null while the stack is empty.
            return _rootContext.Value ?? (_rootContext.Value = Stack.Peek());            
        }

        /// <summary>
        /// Attempts to locate any non-system user context within the current async task.
        /// </summary>
        /// <returns>Returns the system context if no other context is found.</returns>
        /// <remarks>
        /// This method scans the current stack, which follows internal task relationships.  Since
        /// this is stored in an AsyncLocal object, we can easily track leakage from one async task to
        /// another through this mechanism.
        ///
        /// Since the stack is immutable, we can freely inspect the current instance without race conditions
        /// for values.
        /// </remarks>
        public static AbstractUserContext? GetTopNonSystemUserContext()
        {
            // ToArray yields storage order, first-registered context first, and each GetAccount
            // call may fetch the account. If every entry is the system account, the root is
            // returned only when it is a SystemUserContext; otherwise the result is null.
            foreach (var context in Stack.ToArray())
                if (context.GetAccount()!.AccountID != Account.SystemAccountID)
                    return context;

            return _rootContext.Value as SystemUserContext;
        }

        public static DisposableUserContext RegisterAsRoot(AbstractUserContext userContext)
        {
            // The wrapper is built with autoRegister false because this call has already pushed
            // the context; disposing it calls UnRegisterAsRoot.
            var ctx = Register<DisposableRootUserContext>(userContext, (auc, b) => new(auc, b));
            _forcedRoot.Value = userContext;
            return ctx;
        }

        public static void UnRegisterAsRoot(AbstractUserContext userContext)
        {
            UnRegister(userContext);
            // The forced root is cleared even when UnRegister skips the pop because another
            // context is on top.
            _forcedRoot.Value = null;
        }

        public static DisposableUserContext Register(AbstractUserContext userContext) 
            => Register<DisposableUserContext>(userContext, (auc, b) => new(auc, b));

        private static T Register<T>(AbstractUserContext userContext, Func<AbstractUserContext, bool, T> creator)
            where T : DisposableUserContext
        {
            if (userContext == null)
                throw new ArgumentNullException(nameof(userContext));

            // Push this context on top of the stack
            var stack = Stack;
            
            LOG.Debug($"[UserContext] - Register : {stack.Count+1}.'{userContext.GetAccount()}'.");

            Account account;
            try
            {
                account = userContext.GetAccount()!;
                if (account == null)
                    throw new LoggedException("account cannot be null");
            }
            catch (SecurityException)
            {
                // A SecurityException passes through unchanged. Any other failure, or a null
                // account, becomes a LoggedException, and nothing is pushed.
                throw;
            }
            catch (Exception ex)
            {
                throw new LoggedException("error getting account from user context", ex);
            }

            // only do this check on an original user context
            // e.g. If a user is logged into the page builder/Admin console and navigates to another page 
            // to log in differently then we don't want to do the second login.
            if (account.AccountID != Account.SystemAccountID && stack.Count == 0 && !IPVerifier.IPAddressIsAllowed(GetCallerIpAddress(), account))
                throw new LoggedException("Login is not allowed from this IP address");

            // Push returns a new stack, and the stored one changes only at the Stack assignment
            // below. A throw from the checks above therefore leaves the caller's stack as it was.
            stack = stack.Push(userContext);
            if (stack.Count == 1)
            {
                // The first context pushed onto an empty stack becomes the root, replacing any
                // root kept from an earlier unregister.
                _rootContext.Value = userContext;
            }

            // moved user context switch logic to accountservice. it should be inside the account service because 2-factor and
            // sso NewSession is not always called


            if (account.AccountID != Account.SystemAccountID && account.HomeFolderID == null)
                AccountService.SetupAccountHomeFolder(account!);

            // The profiler user id is set only while it is still null, so later registrations do
            // not overwrite it.
            if (ProfilerService.currentUserId == null)
                ProfilerService.currentUserId = userContext.GetCurrentUserString();

            // Store the new stack
            Stack = stack;

            return creator(userContext, false);
        }

        public static void UnRegister(AbstractUserContext userContext, bool retainRootContextIfNull = true)
        {
            if (userContext == null)
                throw new ArgumentNullException(nameof(userContext));

            // Peek at the current user context
            var stack = Stack;
            try
            {
                LOG.Debug($"[UserContext] - UnRegister : {stack.Count}.'{userContext.GetAccount()}'.");
            }
            catch
            {
            }

            // An empty stack makes this a no-op, so a second unregister of the same context does
            // nothing.
            if (stack.Count == 0)
                return;

            // Only the top entry is popped, and only when it is this context; if another context
            // sits above it, the stack is stored back unchanged.
            if (stack.Peek() == userContext)
                stack = stack.Pop().Item2;

            // the only time we should look to the last argument item:true is in the "page build up".  If
            // the user is doing a redirect or servertransfer or whatever causing the current page to switch 
            // context, we should retain the user context by setting this stuff.
            if (retainRootContextIfNull && stack.Count == 0)
            {
                // With the flag set and the stack now empty, the root is filled with this context
                // only if no root exists, so GetCurrent keeps returning a context after the last
                // pop.
                if (_rootContext.Value == null)
                    _rootContext.Value = userContext;
            }

            Stack = stack;
        }

        public static void Clear()
        {
            _rootContext.Value = null;            
            _forcedRoot.Value = null;
            // Clear resets only the current flow's view; tasks that already captured the old
            // values keep them.
            Stack = new();
        }

        public static int GetStackCount()
        {
            return Stack.Count;
        }

        public static string GetCallerIpAddress()
        {
#nullable disable
            if (DecisionsApplicationContext.Current == null)
            {
                return string.Empty;
            }

            return GetRemoteIPAddress(DecisionsApplicationContext.Current);
        }

        public static string GetRemoteIPAddress(Microsoft.AspNetCore.Http.HttpContext httpContext)
        {
            string ip = null;
            if (httpContext.Request.Headers.ContainsKey("X-Forwarded-For"))
            {
                string proxy = (string) httpContext.Request.Headers["X-Forwarded-For"];
                if (!string.IsNullOrEmpty(proxy))
                {
                    ip = proxy.Split(',').FirstOrDefault()?.Trim();
                    if(!string.IsNullOrEmpty(ip) && Uri.TryCreate($"http://{ip}", UriKind.Absolute, out var uri))
                        ip = uri.Host;
                }
            }
            else if (httpContext.Connection.RemoteIpAddress.IsIPv4MappedToIPv6)
            {
                ip = httpContext.Connection.RemoteIpAddress.MapToIPv4().ToString();
            }
            else
            {
                ip = httpContext.Connection.RemoteIpAddress.ToString();
            }
            return ip;
        }

        /// <summary>
        /// Copy-on-write stack over an array whose last element is the top. Each operation returns
        /// a new instance and leaves the old one unchanged, which is what lets it sit in an
        /// AsyncLocal. A null array from the public constructor counts as empty.
        /// </summary>
        private sealed class ImmutableStack<T>
        {
            private readonly T[] _storage;

            public ImmutableStack()
            {
            }

            private ImmutableStack(T[] storage)
            {
                this._storage = storage;
            }

            private T[] GetStorage()
                => _storage ?? new T[0];

            public (T val, ImmutableStack<T> remaining) Pop(T ifMissing = default, bool throwIfEmpty = default)
            {
                T[] oldStorage = GetStorage();
                T val;
                T[] newStorage;

                if (oldStorage.Length > 0)
                {
                    val = oldStorage[^1];
                    newStorage = new T[oldStorage.Length - 1];
                    // Copies all but the last element, so each pop costs a full array copy.
                    Array.Copy(oldStorage, newStorage, newStorage.Length);
                }
                else
                {
                    if (throwIfEmpty)
                        throw new IndexOutOfRangeException("Stack is empty.");

                    val = ifMissing;
                    newStorage = new T[0];
                }

                return (val, new(newStorage));
            }

            public T Peek(T ifMissing = default, bool throwIfEmpty = default)
            {
                T[] s = GetStorage();
                if (s.Length > 0)
                    return s[^1];

                if (throwIfEmpty)
                    throw new IndexOutOfRangeException("Stack is empty.");

                return ifMissing;
            }

            public ImmutableStack<T> Push(T item)
            {
                T[] oldStorage = GetStorage();
                T[] newStorage = new T[oldStorage.Length + 1];

                Array.Copy(oldStorage, newStorage, oldStorage.Length);

                newStorage[^1] = item;

                return new(newStorage);
            }

            public int Count => this.GetStorage().Length;

            /// <summary>
            /// Returns a copy in storage order, bottom first, so callers cannot alter the shared
            /// array.
            /// </summary>
            public T[] ToArray()
            {
                if (_storage == null || _storage.Length == 0)
                    return new T[0];

                T[] arr = new T[_storage.Length];
                Array.Copy(_storage, arr, _storage.Length);

                return arr;
            }
        }
    }
}
