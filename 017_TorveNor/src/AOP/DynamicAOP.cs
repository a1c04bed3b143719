/*
 * Intercepts calls on classes derived from BaseDynamicAspectObject through .NET Remoting contexts,
 * running AspectMethodAttribute hooks around each call. The attribute on the base class rejects
 * every existing context, so each new instance gets its own context holding a
 * DynamicAspectProperty, which puts a DynamicAspectServerSink into that context's server sink
 * chain. The sink gathers attributes, calls BeforeInvoke, forwards the message, then calls
 * AfterInvoke with the elapsed time. AspectProxyFactory.CallStack is a shared depth counter:
 * raised before forwarding and lowered after.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Activation;
using System.Runtime.Remoting.Contexts;
using System.Runtime.Remoting.Messaging;
using System.Reflection;

using TorveNor;
using TorveNor.Utilities;
using TorveNor.Utilities.AOP;

namespace TorveNor.AOP
{
    [AttributeUsage(AttributeTargets.Class)]
    public class DynamicAspectAttribute : Attribute, IContextAttribute
    {
        public DynamicAspectAttribute()
        {
        }

        /// <summary>
        /// The remoting activator calls this because IsContextOK returned false; adding the
        /// property here is what gets the interception sink into the new context.
        /// </summary>
        public void GetPropertiesForNewContext(IConstructionCallMessage msg)
        {
            DynamicAspectProperty property = new DynamicAspectProperty();
            msg.ContextProperties.Add(property);
        }

        /// <summary>
        /// Returning false for every context forces each instance into a fresh context, so every
        /// object gets its own sink and its own target.
        /// </summary>
        public bool IsContextOK(Context ctx, IConstructionCallMessage msg)
        {
            return false;
        }
    }

    public class DynamicAspectProperty : IContextProperty, IContributeServerContextSink
    {
        public DynamicAspectProperty()
        {

        }

        public String Name
        {
            get { return "EvvaTec"; }
        }

        public bool IsNewContextOK(Context newCtx)
        {
            return true;
        }

        public void Freeze(Context newContext)
        {

        }

        /// <summary>
        /// Called once per new context; every message into the object then passes through
        /// DynamicAspectServerSink before reaching nextSink.
        /// </summary>
        public IMessageSink GetServerContextSink(IMessageSink nextSink)
        {
            return new DynamicAspectServerSink(nextSink);
        }
    }

    public class DynamicAspectServerSink : IMessageSink
    {
        private IMessageSink next;
        /// <summary>
        /// Set only when a construction reply passes through, so it is null while the constructor's
        /// BeforeInvoke runs.
        /// </summary>
        private BaseDynamicAspectObject target;

        public DynamicAspectServerSink(IMessageSink next)
        {
            this.next = next;
        }

        public IMessage SyncProcessMessage(IMessage msg)
        {
            // the beginning of the specified method
            IMethodMessage method = msg as IMethodMessage;
            DateTime start = DateUtilities.Now();
            MethodType methodType = MethodType.Method;

            if (method != null)
            {
                List<AspectMethodAttribute> attributes = new List<AspectMethodAttribute>();
                // Hooks run in gathering order: the method's attributes first, then the accessor's
                // property, then the declaring type.
                object[] atts = method.MethodBase.GetCustomAttributes(typeof(AspectMethodAttribute), true);
                if (atts != null) foreach (AspectMethodAttribute a in atts) attributes.Add(a);

                if (method.MethodBase.IsSpecialName)
                {
                    // Cutting four characters turns get_Name or set_Name into Name; for .ctor it
                    // leaves r, which normally matches no property, so the call is classed as
                    // Constructor.
                    PropertyInfo pi = method.MethodBase.DeclaringType.GetProperty(method.MethodBase.Name.Substring(4));
                    if (pi != null)
                    {
                        atts = pi.GetCustomAttributes(typeof(AspectMethodAttribute), true);
                        if (atts != null) foreach (AspectMethodAttribute a in atts) attributes.Add(a);

                        if (method.MethodName.StartsWith("set_")) methodType = MethodType.PropertySet;
                        else methodType = MethodType.PropertyGet;
                    }
                    else methodType = MethodType.Constructor;
                }

                atts = method.MethodBase.DeclaringType.GetCustomAttributes(typeof(AspectMethodAttribute), true);
                if (atts != null) foreach (AspectMethodAttribute a in atts) attributes.Add(a);

                // Arguments and return value are passed as null; CallStack is read before this
                // call is counted.
                AspectMethodAttribute.BeforeInvokeData beforeData = new AspectMethodAttribute.BeforeInvokeData(this.target, method.MethodName, null, methodType, null, AspectProxyFactory.CallStack);
                foreach (AspectMethodAttribute attribute in attributes)
                {
                    attribute.BeforeInvoke(beforeData);
                }

                AspectProxyFactory.CallStack++;
            }

            IMessage result = this.next.SyncProcessMessage(msg);

            IConstructionReturnMessage constructionResult = result as IConstructionReturnMessage;
            // Remembers the newly built instance so later calls through this sink report it as
            // target.
            if (constructionResult != null) this.target = constructionResult.ReturnValue as BaseDynamicAspectObject;

            AspectProxyFactory.CallStack--;

            if (method != null)
            {
                TimeSpan totalTime = DateUtilities.Now().Subtract(start);

                // The list is rebuilt rather than reused, while methodType still comes from the
                // before phase.
                object[] atts = method.MethodBase.GetCustomAttributes(typeof(AspectMethodAttribute), true);
                List<AspectMethodAttribute> attributes = new List<AspectMethodAttribute>();
                if (atts != null) foreach (AspectMethodAttribute a in atts) attributes.Add(a);

                if (method.MethodBase.IsSpecialName)
                {
                    PropertyInfo pi = method.MethodBase.DeclaringType.GetProperty(method.MethodBase.Name.Substring(4));
                    if (pi != null)
                    {
                        atts = pi.GetCustomAttributes(typeof(AspectMethodAttribute), true);
                        if (atts != null) foreach (AspectMethodAttribute a in atts) attributes.Add(a);
                    }
                }

                atts = method.MethodBase.DeclaringType.GetCustomAttributes(typeof(AspectMethodAttribute), true);
                if (atts != null) foreach (AspectMethodAttribute a in atts) attributes.Add(a);

                // Before a nested call CallStack goes from n to n+1, and after it returns it drops
                // back to n, so BeforeInvoke and AfterInvoke of one call see the same depth.
                AspectMethodAttribute.AfterInvokeData afterData = new AspectMethodAttribute.AfterInvokeData(this.target, method.MethodName, null, null, methodType, totalTime, null, AspectProxyFactory.CallStack);
                foreach (AspectMethodAttribute attribute in attributes)
                {
                    attribute.AfterInvoke(afterData);
                }
            }

            return result;
        }

        public IMessageSink NextSink
        {
            get { return this.next; }
        }

        public IMessageCtrl AsyncProcessMessage(IMessage msg, IMessageSink replySink)
        {
            return null;
        }
    }

    /// <summary>
    /// Marking the base class is enough for subclasses, since the attribute is inherited by default
    /// and ContextBoundObject activation consults it.
    /// </summary>
    [DynamicAspectAttribute()]
    public class BaseDynamicAspectObject : ContextBoundObject
    {
        public BaseDynamicAspectObject()
        {

        }
    }
}
