/*
 * Extends JSBasedFormComponent so that each registration refresh also publishes the registration's
 * outcome exit point names as PossibleOutcomeNames before deferring to the base refresh.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using NorbeTix.UI.Core.FormDesignerModel;
using Welnotec.Components;
using System.Linq;

namespace TorveNor.Design.Form.JSBased
{
    public class JSBasedFormActionComponent
        :JSBasedFormComponent, ISilverFormOutcomePathProvider
    {
        /// <summary>
        /// Sets the outcome names first, then calls the base refresh; a missing registration or
        /// missing OutcomeData leaves the field null, which the getter reports as an empty array.
        /// </summary>
        protected override void RefreshRegistrationId()
        {
            ElementRegistration reg = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), this.RegistrationId, false);
            if (reg == null)
            {
                this.PossibleOutcomeNames = null;
            }
            else
            {
                this.PossibleOutcomeNames = reg.OutcomeData?.Select(o => o.ExitPointName).ToArray();
            }

            base.RefreshRegistrationId();
        }

        [ClientOption]
        [WritableValue]
        [PropertyHidden]
        public string[] PossibleOutcomeNames
        {
            get
            {
                return possibleOutcomes ?? new string[0];
            }
            set
            {
                this.ChangeProperty(ref possibleOutcomes, value, nameof(this.PossibleOutcomeNames));
            }
        } string[] possibleOutcomes;
    }
}
