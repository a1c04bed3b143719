namespace TorveNor.Design.Flow
{
	using System;
	using System.Linq;
    using TorveNor.Design.ConfigurationStorage;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.Design.Properties;
    using TorveNor.ServiceLayer;
    using TorveNor.ServiceLayer.Services.ClientEvents;
    using NorbeTix.UI.Utilities;
    using TorveNor.Design.Flow.Service;
    using TorveNor.Design.Flow.QuickAdd;
    /// <summary>
    /// Represents a <see cref="Flow"/>, which is a component that has steps representing
    /// modular actions that can be "flowed" together.
    /// </summary>
    public sealed partial class Flow
	{
		/// <summary>
		/// Notifies all listeners (subscribers) to flow settings changed that there
		/// has been a flow settings change on the element UID that the flow component
		/// represents.
		/// </summary>
		/// <param name="sendDummyOneFirst">
		/// Whether or not it's nesessary to send FlowServiceSettingsNotification with data
		/// 'dummy' one. It has to be done to allow subscriber to get current ID of this flow
		/// instance which could be changed since previous event has been sent.
		/// </param>
		private void FlowSettingsChanged(bool sendDummyOneFirst = false)
        {
            // Without an open edit session there is nobody to notify, so the call does nothing.
            if (String.IsNullOrWhiteSpace(this.EditSessionId))
            {
                return;
            }
            if (sendDummyOneFirst)
            {
                // A first event with no display data lets the subscriber pick up the flow's
                // current id before the full event arrives.
                ClientEventsService.SendEvent(this.EditSessionId, new Service.FlowServiceSettingsNotification(this.Id));
            }
            ClientEventsService.SendEvent(this.EditSessionId, new Service.FlowServiceSettingsNotification(this.Id) { DisplayData = new FlowDisplayData(this) });
        }

        /// <summary>
        /// Notifies all listeners (subscribers) after service settings change that there
        /// has been changed on the element represented by this instance. Used to propagate
        /// updates for dependent flows which don't directly subscribed on event
        /// from element they inherit from.
        /// </summary>
        protected override void OnServiceSettingsChanged()
        {
            this.FlowSettingsChanged();
        }

        public void HookEditingEvents()
        {
            this.PropertyChanged -= OnEditingPropertyChanged;
            this.PropertyChanged += OnEditingPropertyChanged;
        }

        public void UnHookEditingEvents()
        {
            this.PropertyChanged -= OnEditingPropertyChanged;
        }

        // While the flow is edited, a change on one of its end steps changes the flow's own
        // outcomes, so the designer gets the flow's display data again.
        private void OnEditingPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (sender is FlowStep step && step.WrappedStep is StepImplementations.EndStep)
                this.FlowSettingsChanged(false);
        }

        #region QuickAdd
        internal QuickAddTree QuickAddTree
        {
            get
            {
                // Built once from the behavior. A later behavior change does not rebuild it, and
                // if the behavior offers no tree an empty one is kept.
                if (quickAddTree == null && this.GetFlowBehavior() is IFlowBehaviorWithQuickAddTree)
                    quickAddTree = (this.GetFlowBehavior() as IFlowBehaviorWithQuickAddTree).GetQuickAddTree(this);

                return quickAddTree ?? (quickAddTree = new QuickAddTree());
            }
        }
        #endregion

	}
}
