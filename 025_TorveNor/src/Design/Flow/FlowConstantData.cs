/*
 * Exposes read-only facts about a running flow, such as state, progress, start and end times, ids
 * and names, for both the flow itself and its top flow, all looked up from tracking data held by
 * the flow engine. Only the two id fields marked WritableValue are persisted, and the tracking
 * object is found lazily and cached in memory. Every computed property first resolves that object
 * through GetCurrentFlowTrackingData and returns null, zero or a default DateTime when it resolves
 * to null. The user, portal and folder properties return null.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using System;

namespace TorveNor.Design.Flow
{
    [Writable]
    public class FlowConstantData
    {
        [WritableValue]
        private string flowTrackingId;
        /// <summary>
        /// Not persisted, so after the object is restored this is null and is resolved again on
        /// first access.
        /// </summary>
        private AbstractFlowTrackingData current;
        [WritableValue]
        private string topTrackingId;

        public string InitiatingUserEmail
        {
            get { return null; }
        }

        public string InitiatingUserId
        {
            get { return null; }
        }

        public string InitiatingUserHomeFolder
        {
            get { return null; }
        }

        public string InitiatingUserFullName
        {
            get { return null; }
        }

        public string CurrentUserEmail
        {
            get { return null; }
        }

        public string CurrentUserId
        {
            get { return null; }
        }

        public string CurrentUserHomeFolder
        {
            get { return null; }
        }

        public string CurrentUserFullName
        {
            get { return null; }
        }

        public string BaseUrlToPortal
        {
            get { return null; }
        }

        public string UrlToFolder
        {
            get { return null; }
        }

        public string FolderId
        {
            get { return null; }
        }

        public string ImpersonationUserText
        {
            get { return null; }
        }

        /// <summary>
        /// Only stores the id; no engine lookup happens until a property is read.
        /// </summary>
        public FlowConstantData(string flowTrackingId)
        {
            this.flowTrackingId = flowTrackingId;
        }

        /// <summary>
        /// With no id, the first property read takes the id from the current engine, or throws if
        /// there is none.
        /// </summary>
        public FlowConstantData()
        { }

		public string State
		{
			get 
            {
                if (GetCurrentFlowTrackingData() == null)
                    return null;
                return GetCurrentFlowTrackingData().Status;
			}
		}

		public int PercentComplete
		{
			get 
            {
                if (GetCurrentFlowTrackingData() == null)
                    return 0;
                return GetCurrentFlowTrackingData().PercentComplete;
			}
		}

		public string TopFlowState
		{
			get 
            {
                if (GetCurrentFlowTrackingData() == null)
                    return null;
                return GetCurrentFlowTrackingData().GetTopTrackingData().Status;
			}
		}

		public int TopFlowPercentComplete
		{
			get 
            {
                if (GetCurrentFlowTrackingData() == null)
                    return 0;
                return GetCurrentFlowTrackingData().GetTopTrackingData().PercentComplete;
			}
		}

		public DateTime StartTime
		{
			get 
            {
                // A default DateTime (DateTime.MinValue) stands for no tracking data.
                if (GetCurrentFlowTrackingData() == null)
                    return new DateTime();
                return GetCurrentFlowTrackingData().StartTime;
			}
		}

		public DateTime EndTime
		{
			get 
            {
                if (GetCurrentFlowTrackingData() == null)
                    return new DateTime();
                return GetCurrentFlowTrackingData().EndTime;
			}
		}

		public DateTime TopFlowStartTime
		{
			get 
            {
                if (GetCurrentFlowTrackingData() == null)
                    return new DateTime();
                return GetCurrentFlowTrackingData().GetTopTrackingData().StartTime;
			}
		}

		public DateTime TopFlowEndTime
		{
			get 
            {
                if (GetCurrentFlowTrackingData() == null)
                    return new DateTime();
                return GetCurrentFlowTrackingData().GetTopTrackingData().EndTime;
			}
		}

		public string TopFlowTrackingId
		{
			get 
            {
                if (GetCurrentFlowTrackingData() == null)
                    return null;
                // Reads the id from the resolved top tracking object, not from the stored
                // topTrackingId field.
                return GetTopFlowTrackingData().FlowTrackingID;
			}
		}

		public string FlowTrackingId
		{
			get 
            {
                if (GetCurrentFlowTrackingData() == null)
                    return null;
                // Returns the tracking object's FullFlowTrackingID, which need not equal the
                // stored flowTrackingId.
                return GetCurrentFlowTrackingData().FullFlowTrackingID;
			}
		}

		public string CurrentFlowId
		{
			get 
            {
                if (GetCurrentFlowTrackingData() == null)
                    return null;
                return GetCurrentFlowTrackingData().FlowId;
			}
		}

		public string CurrentFlowName
		{
			get 
            {
                if (GetCurrentFlowTrackingData() == null)
                    return null;
                return GetCurrentFlowTrackingData().GetFlow().Name;
			}
		}

		public string TopFlowFlowId
		{
			get 
            {
                if (GetCurrentFlowTrackingData() == null)
                    return null;
                return GetTopFlowTrackingData().FlowId;
			}
		}

		public string TopFlowName
		{
			get 
            {
                if (GetCurrentFlowTrackingData() == null)
                    return null;
                return GetTopFlowTrackingData().GetFlow().Name;
			}
		}

        /// <summary>
        /// Resolves the tracking data in order: cached object, then stored id or the current
        /// engine's id, then a lookup by that id, then a lookup by the top flow's id.
        /// </summary>
        private AbstractFlowTrackingData GetCurrentFlowTrackingData()
        {
            if (current != null)
                return current;

            // The engine's id is copied only when none was given, and once copied it is kept, so
            // later engine changes do not alter this object.
            if (String.IsNullOrEmpty(flowTrackingId) && FlowEngine.GetCurrentEngine(false) != null)
            {
                flowTrackingId = FlowEngine.GetCurrentEngine(false).CurrentFlowTrackingID;
            }

            if (String.IsNullOrEmpty(flowTrackingId))
            {
                // A missing id throws rather than returning null, so the properties' null checks
                // never see this case.
                throw new Exception("there is no flow tracking id and no current engine - making this flow constant data have no context");
            }

            current = FlowEngine.GetFlowTrackingData(flowTrackingId);
            
            if(String.IsNullOrEmpty(topTrackingId))
            {
                // The top id is computed once and then persisted with the object.
                topTrackingId = FlowEngine.GetTopFlowTrackingId(flowTrackingId);
            }

            // If the flow's own tracking data is not found, the top flow's data is used, and the
            // "current" properties then describe the top flow.
            if(current == null && !String.IsNullOrEmpty(topTrackingId))
            {
                current = FlowEngine.GetFlowTrackingData(topTrackingId);
            }

            // May be null; a null result is not cached, so the next call repeats both lookups.
            return current;
        }

        private AbstractFlowTrackingData GetTopFlowTrackingData()
        {
            // The second call returns the object cached by the first, so only one lookup happens.
            if (GetCurrentFlowTrackingData() == null)
                return null;
            return GetCurrentFlowTrackingData().GetTopTrackingData();
        }

    }
}
