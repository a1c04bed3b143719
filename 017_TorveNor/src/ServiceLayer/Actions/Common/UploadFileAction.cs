using System.Runtime.Serialization;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Actions.Common
{
    /// <summary>
    /// Adds no state of its own; it only reuses the base dialog under its own data-contract type.
    /// </summary>
    [DataContract]
    public class UploadFileAction : GetTitleDescriptionAndFileAction
    {
        /// <summary>
        /// fetchFileMethod is accepted here but not passed to the base, so FetchFile always returns
        /// the file from currentAnswer.
        /// </summary>
        public UploadFileAction(string name, string description, InvokeServiceParamMethod<TitleDescriptionAndFile> serviceParamMethod, InvokeServiceMethodWithReturn<FileData> fetchFileMethod, string title, string label, TitleDescriptionAndFile currentAnswer)
            : base(name, description, serviceParamMethod, title, label, currentAnswer)
        {
        }
        public UploadFileAction(string name, string description, string category, InvokeServiceParamMethod<TitleDescriptionAndFile> serviceParamMethod, string title, string label, TitleDescriptionAndFile currentAnswer, TextType textType)
            : base(name, description, category, serviceParamMethod, title, label, currentAnswer, textType)
        {
        }
    }
}
