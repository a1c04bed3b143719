/*
 * Specializes the title, description and file prompt as an upload action. Both constructors take a
 * TitleDescriptionAndFile answer, which the base splits into a title and description plus a held
 * file.
 */
using System.Runtime.Serialization;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Actions.Common
{
    [DataContract]
    public class UploadFileAction : GetTitleDescriptionAndFileAction
    {
        /// <summary>
        /// FetchFile calls fetchFileMethod when one is given, and returns the file from
        /// currentAnswer otherwise.
        /// </summary>
        public UploadFileAction(string name, string description, InvokeServiceParamMethod<TitleDescriptionAndFile> serviceParamMethod, InvokeServiceMethodWithReturn<FileData> fetchFileMethod, string title, string label, TitleDescriptionAndFile currentAnswer)
            : base(name, description, serviceParamMethod, title, label, currentAnswer)
        {
            // The base overload used here takes no fetch delegate, so the delegate is assigned
            // after the base constructor has run. The category overload below never sets one, so
            // FetchFile returns the held file.
            this.fetchFileMethod = fetchFileMethod;
        }
        public UploadFileAction(string name, string description, string category, InvokeServiceParamMethod<TitleDescriptionAndFile> serviceParamMethod, string title, string label, TitleDescriptionAndFile currentAnswer, TextType textType)
            : base(name, description, category, serviceParamMethod, title, label, currentAnswer, textType)
        {
        }
    }
}
