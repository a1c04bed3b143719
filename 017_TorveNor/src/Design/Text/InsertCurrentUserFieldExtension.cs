using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Text
{
    /// <summary>
    /// A text merge field that retrieves the email address of the current user in the system.
    /// </summary>
    public class InsertCurrentUserFieldExtension : AbstractTextMergeFieldExtension
    {
        /// <summary>
        /// Retrieves the email address of the current user in the system.
        /// </summary>
        /// <param name="data">The data set.</param>
        /// <returns>A string containing the email address of the current user in the system.</returns>
        public override string GetMergeText(DataPair[] data)
        {
            // Uses the current user context, unlike the number fields, which read the root
            // context.
            return UserContextHolder.GetCurrent().GetAccount().EmailAddress;
        }

        public override string Name
        {
            get
            {
                return "Insert Current User";
            }
        }
    }
}
