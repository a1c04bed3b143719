using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Xml;
using TorveNor;
using TorveNor.Utilities;
using TorveNor.Utilities.AOP;
using TorveNor.Utilities.AOP.Impl;
using TorveNor.Utilities.Service;
using TorveNor.ServiceLayer;

namespace ZenreLia.Utilities
{
    /// <summary>
    /// This class is pretty cool but without it we'd have a bunch of interdependancies
    /// between our wcf services and the interfaces they implement.
    /// This allows us to write our interfaces in a way that works for both
    /// the old school wcf stuff as well as the new services that are using
    /// this process.
    /// 
    /// It works by intercepting the "CreateSerializer" method of the wcf endpoint
    /// uplon deserializing the request it loads the objects into a thread cache
    /// and stores the context from the request into a shared object.
    /// 
    /// Then its just a matter reaching into that shared object to load our user context 
    /// </summary>
    public class DateConversionSerializer : DataContractSerializerOperationBehavior
    {
        /// <summary>
        /// Cached once per process, so a later change to the time-zone setting needs a restart to
        /// take effect.
        /// </summary>
        private static bool CheckedSetting = false;
        private static bool UseTranslation;
        public DateConversionSerializer(OperationDescription operation) : base(operation)
        {
        }
        public DateConversionSerializer(OperationDescription operation, DataContractFormatAttribute dataContractFormatAttribute)
            : base(operation, dataContractFormatAttribute)
        {
        }

        /// <summary>
        /// Both overloads wrap the base serializer identically, so changes to one must be mirrored
        /// in the other.
        /// </summary>
        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            XmlObjectSerializer serializer = base.CreateSerializer(type, name, ns, knownTypes);
            CheckSetting();
            return BuildSerializer(serializer);
        }

        private XmlObjectSerializer BuildSerializer(XmlObjectSerializer ser)
        {
            // Relies on the member recorded by the interception layer; when none is recorded the
            // default translation applies.
            if (AOPGlobal.LastMemberInfo != null)
            {
                // See if the member has the DoNotTranslate attribute
                var noTransattributes = AOPGlobal.LastMemberInfo.MethodInfo.GetCustomAttributes(typeof(DoNotTranslateDateAttribute), true);
                if (noTransattributes != null && noTransattributes.Length > 0)
                {
                    // A method marked with the attribute turns off the first translation flag
                    // while the second still follows the global setting.
                    return new InterceptorSerializer(ser, false, UseTranslation);
                }
            }

            // default behavior
            return new InterceptorSerializer(ser, UseTranslation, UseTranslation);
        }

        private void CheckSetting()
        {
            if (!CheckedSetting)
            {
                // Unsynchronized; concurrent first calls may each read the setting, which is
                // harmless since they store the same value.
                UseTranslation = Settings.GetSettings().UseTimeZoneTranslation;
                CheckedSetting = true;
            }
        }

        public override XmlObjectSerializer CreateSerializer(Type type, XmlDictionaryString name, XmlDictionaryString ns, IList<Type> knownTypes)
        {
            XmlObjectSerializer serializer = base.CreateSerializer(type, name, ns, knownTypes);
            CheckSetting();
            return BuildSerializer(serializer);
        }
    }

    /// <summary>
    /// This class handles cleaning up the shared data in the http handler that we're using for the fancy new web services
    /// </summary>
    class InterceptorContextDisposer : IThreadDisposable, IInitializable
    {
        public void Dispose()
        {
            // Clears the per-thread user context after each request so a pooled thread cannot
            // carry it into the next call.
            InterceptorSerializer.DeserializeUserContext = null;
        }

        public void Initialize()
        {
            // Registering at startup ties this cleanup to every thread the API cleaner releases.
            ApiThreadCleaner.Instance.Register(this);
        }
    }
}
