/*
 * Defines ten flow behavior classes, a Before and an After for each of five instance events.
 * HostingEventLauncher picks one class per event and starts registered flows whose stored
 * BehaviorType equals the class's full name, so renaming or moving a class breaks that match for
 * flows already registered. The created, deleted and moved classes derive from
 * BaseInstanceFlowBehavior; the started and stopped classes derive from
 * BaseServerInstanceFlowBehavior. Every Before class overrides OnlySyncSteps to return true, and
 * the After classes keep the base value.
 */
using System.Xml.Serialization;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    public class InstanceBeforeCreatedFlowBehavior : BaseInstanceFlowBehavior
    {
        public override string Name
        {
            // Fixed display name; flow matching relies on the type's full name, not this string.
            get { return "Instance Before Created Flow"; }
        }

        /// <summary>
        /// True for every Before behavior; the After classes do not override it.
        /// </summary>
        override public bool OnlySyncSteps
        {
            get { return true; }
        }

        public InstanceBeforeCreatedFlowBehavior() 
        {
        }
    }

    public class InstanceAfterCreatedFlowBehavior : BaseInstanceFlowBehavior
    {
        public override string Name
        {
            get { return "Instance After Created Flow"; }
        }



        public InstanceAfterCreatedFlowBehavior() 
        {
        }
    }

    public class InstanceBeforeDeletedFlowBehavior : BaseInstanceFlowBehavior
    {
        public override string Name
        {
            get { return "Instance Before Deleted Flow"; }
        }

        override public bool OnlySyncSteps
        {
            get { return true; }
        }

        public InstanceBeforeDeletedFlowBehavior() 
        {
        }
    }

    public class InstanceAfterDeletedFlowBehavior : BaseInstanceFlowBehavior
    {
        public override string Name
        {
            get { return "Instance After Deleted Flow"; }
        }


        public InstanceAfterDeletedFlowBehavior() 
        {
        }
    }

    /// <summary>
    /// Started and stopped behaviors use the server-instance base, matching the launcher overload
    /// that packs a ServerInstance.
    /// </summary>
    public class InstanceBeforeStartedFlowBehavior : BaseServerInstanceFlowBehavior
    {
        public override string Name
        {
            get { return "Instance Before Started Flow"; }
        }

        override public bool OnlySyncSteps
        {
            get { return true; }
        }

        public InstanceBeforeStartedFlowBehavior() 
        {
        }
    }

    public class InstanceAfterStartedFlowBehavior : BaseServerInstanceFlowBehavior
    {
        public override string Name
        {
            get { return "Instance After Started Flow"; }
        }


        public InstanceAfterStartedFlowBehavior() 
        {
        }
    }

    public class InstanceBeforeStoppedFlowBehavior : BaseServerInstanceFlowBehavior
    {
        public override string Name
        {
            get { return "Instance Before Stopped Flow"; }
        }

        override public bool OnlySyncSteps
        {
            get { return true; }
        }

        public InstanceBeforeStoppedFlowBehavior() 
        {
        }
    }

    public class InstanceAfterStoppedFlowBehavior : BaseServerInstanceFlowBehavior
    {
        public override string Name
        {
            get { return "Instance After Stopped Flow"; }
        }


        public InstanceAfterStoppedFlowBehavior() 
        {
        }
    }

    /// <summary>
    /// Moved behaviors use the instance base, like created and deleted.
    /// </summary>
    public class InstanceBeforeMovedFlowBehavior : BaseInstanceFlowBehavior
    {
        public override string Name
        {
            get { return "Instance Before Moved Flow"; }
        }

        override public bool OnlySyncSteps
        {
            get { return true; }
        }

        public InstanceBeforeMovedFlowBehavior() 
        {
        }
    }

    public class InstanceAfterMovedFlowBehavior : BaseInstanceFlowBehavior
    {
        public override string Name
        {
            get { return "Instance After Moved Flow"; }
        }


        public InstanceAfterMovedFlowBehavior() 
        {
        }
    }
}
