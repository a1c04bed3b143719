/*
 * Abstract serializable base for the pages a folder can show. It carries a name, an order, the
 * display types the page supports, and resolution thresholds with a behavior for below the minimum
 * and for above the maximum. The KnownType attributes let the data contract serializer send the
 * three subclasses where a ViewPageData is declared. Display types default to Silverlight alone
 * unless the params constructor or the setter replaces them.
 */
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.ServiceLayer.Services.Folder
{
    /// <summary>
    /// Folder level
    /// </summary>
    [DataContract]
    [KnownType(typeof(SilverlightPortalPage))]
    [KnownType(typeof(WebPageViewData))]
    [KnownType(typeof(FlowViewPageData))]
    public abstract class ViewPageData
    {
        protected ViewPageData()
        {
        }

        /// <summary>
        /// Sets name and order only; display types and resolution settings keep their field
        /// defaults.
        /// </summary>
        protected ViewPageData(string viewPageName, int order)
            : this()
        {
            ViewPageName = viewPageName;
            Order = order;
        }

        /// <summary>
        /// Calling this with no display types stores an empty array, not the Silverlight default.
        /// </summary>
        protected ViewPageData(string viewPageName, int order, params DisplayType[] displayType) : this (viewPageName, order)
        {
            _displayType = displayType;
        }
        
        /// <summary>
        /// The initializer runs before any constructor body, so both constructors without display
        /// types leave Silverlight as the only type.
        /// </summary>
        private DisplayType[] _displayType = new DisplayType[] { TorveNor.ServiceLayer.Services.Folder.DisplayType.Silverlight };


        [DataMember]
        public string ViewPageName
        {
            get;
            set;
        }

        [DataMember]
        public int Order
        {
            get;
            set;
        }

        /// <summary>
        /// There are two styles of portal, HTML and Silverlight
        /// </summary>
        [DataMember]
        public DisplayType[] DisplayType
        {
            get
            {
                return _displayType;
            }
            // The caller's array is stored by reference, and null is accepted.
            set
            {
                _displayType = value;
            }
        }

        // Resolution properties
        private int _minimumResolutionThreshold = 0;
        private int _maximumResolutionThreshold = 0;
        private bool _excludeFromLockBehavior = false;
        /// <summary>
        /// Both behaviors keep the enum's default value unless set.
        /// </summary>
        private ResolutionBehavior _behaviorBelowMinimum;
        private ResolutionBehavior _behaviorAboveMaximum;

        [DataMember]
        public int MinimumResolutionThreshold 
        { 
            get
            {
                return _minimumResolutionThreshold;
            }
            set
            {
                _minimumResolutionThreshold = value;
            }   
        }

        [DataMember]
        public int MaximumResolutionThreshold 
        { 
            get
            {
                return _maximumResolutionThreshold;
            }
            set
            {
                _maximumResolutionThreshold = value;
            }   
        }

        [DataMember]
        public bool ExcludeFromLockBehavior
        {
            get
            {
                return _excludeFromLockBehavior;
            }
            set
            {
                _excludeFromLockBehavior = value;
            }
        }

        [DataMember]
        public ResolutionBehavior BehaviorBelowMinimum
        {
            get
            {
                return _behaviorBelowMinimum;
            }
            set
            {
                _behaviorBelowMinimum = value;
            }
        }

        [DataMember]
        public ResolutionBehavior BehaviorAboveMaximum
        {
            get
            {
                return _behaviorAboveMaximum;
            }
            set
            {
                _behaviorAboveMaximum = value;
            }
        }
    }
}
