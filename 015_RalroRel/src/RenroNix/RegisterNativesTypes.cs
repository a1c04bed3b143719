/*
 * Boot step with ordinal 2201 that makes sure native data types are registered. It creates or
 * updates the common native types, rescans the TorveNor.dll assembly for known types when its
 * recorded source is out of date, and registers every public type marked with
 * AutoRegisterNativeTypeAttribute.
 */
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.DataStructure;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.Module;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;

namespace RenroNix
{
    public class RegisterNativesTypes : IBootInitializable
    {
        private Log log = new Log("BootInitialization");

        public void Initialize()
        {
            // The native type for System.String is used as a probe: if it is absent, the common
            // set has never been created, so the full create runs instead of an update.
            if (new ORM<NativeDataType>().Exists(typeof(string).FullName,false, false) == false)
            {
                log.Debug("creating common natives types");
                SystemFolders.CreateCommonNativesTypes();
            }
            else
            {
                log.Debug("updating common natives types");
                SystemFolders.UpdateCommonNativesTypes();
            }

            // The Account type's assembly stands for TorveNor.dll; the scan runs only when the
            // helper reports it needs an update.
            if (KnownTypesSourceHelper.NeedsUpdate("TorveNor.dll",typeof(Account).Assembly))
            {
                log.Debug("TorveNor.dll will be searched for known types");
                TypeUtilities.UpdateNativeTypesInAssembly(typeof(Account).Assembly);
                // Recording the source after the scan lets later boots skip it until the helper
                // reports another change.
                KnownTypesSourceHelper.UpdateSource("TorveNor.dll", typeof(Account).Assembly);
            }

            // Attributed types are registered on every boot, whether or not the scan above ran.
            foreach (Type eachType in TypeUtilities.FindAllPublicTypeWithAttribute(typeof(AutoRegisterNativeTypeAttribute)))
            {
                TypeUtilities.RegisterNativeType(eachType, false, true);
            }
        }

        public int Ordinal
        {
            get { return 2201; }
        }

        public InitializableHost[] Environments
        {
            get
            {
                return new[]
                {
                    InitializableHost.Control,
                    InitializableHost.Unmanaged,
                    InitializableHost.User,

                };
            }
        }

        public InitializablePhase Phase
        {
            get { return InitializablePhase.SystemBoot; }
        }

        public string Name
        {
            get { return "Register Native Types"; }
        }
    }
}
