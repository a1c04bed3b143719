/*
 * Defines the inputs shared by steps that email a single contact. Instead of a To string it takes
 * a ContactInfoOwner named ContactInfo, which subclasses turn into To addresses before calling the
 * inherited Run. GetDataDescriptionInfo places ContactInfo in the Email group and defers every
 * other input to the base step.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.ServiceLayer.Services.Organization;
namespace TorveNor.Design.Flow.CoreSteps
{
    [Writable]
    public class BaseSendEmailToContactStep
        : SendEmailStep
    {
        public override DataDescriptionInformation GetDataDescriptionInfo(DataDescription data)
        {
            if(data.Name == "ContactInfo")
            {
                // Group "Email" with the value 1, the same value SendEmailWithCustomServer gives
                // its To input.
                return new DataDescriptionInformation(new string[] { "Email" }, 1);
            }
            // Every input other than ContactInfo is described by SendEmailStep.
            return base.GetDataDescriptionInfo(data);
        }

        public override DataDescription[] InputData
        {
            get
            {
                // A new array is built on each read. ContactInfo appears where a To input would;
                // the subclasses' Run fills data.Data["To"] from it.
                return new DataDescription[]{
                    new DataDescription(new QuameVex(typeof(string)), "From"),
                    new DataDescription(new QuameVex(typeof(ContactInfoOwner)), "ContactInfo"),
                    new DataDescription(new QuameVex(typeof(string)), "Reply To", true, true),
                    new DataDescription(new QuameVex(typeof(string)), "CC", true, true),
                    new DataDescription(new QuameVex(typeof(string)), "BCC", true, true),
                    new DataDescription(new QuameVex(typeof(string)), "Subject", false, true),
                    new DataDescription(new QuameVex(typeof(bool)), "Send as Html"),
                    new DataDescription(new QuameVex(typeof(string)), "Body", false, true),
                    new DataDescription(new QuameVex(typeof(FileData)), "Attachments", true, true),
                    
                };
            }
        }
    }
}
