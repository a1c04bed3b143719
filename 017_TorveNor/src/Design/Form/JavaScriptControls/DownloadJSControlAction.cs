/*
 * Downloads a JavaScript control registration, either as its single JS or CSS file or as an
 * artifacts zip. The constructor builds the label, file name and extension, and chooses the
 * delegate that produces the content. A File download of a script gives the label "Download File
 * (JS)". Both delegates reload the registration by entity id, and the file is named after its
 * EntityName.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using FileData = TorveNor.Data.DataTypes.FileData;

namespace TorveNor.Design.Form.JavaScriptControls
{
    [DataContract]
    public sealed class DownloadJSControlAction : DownloadFileAction
    {
        /// <summary>
        /// The artifacts type selects DownloadArtifacts; every other type selects DownloadFile.
        /// </summary>
        public DownloadJSControlAction(DownloadJSControlType downloadType, ElementRegistration registration) : base("Download " + downloadType + " (" + GetFileExtension(registration, downloadType).ToUpper() + ")", "",
            downloadType == DownloadJSControlType.Artifacts ? (InvokeServiceMethodWithReturn<FileData>)DownloadArtifacts : DownloadFile,
            new FileInfoData { FileName = GetFileName(registration, downloadType), FileExtension = GetFileExtension(registration, downloadType) })
        {
        }

        private static string GetFileName(ElementRegistration registration, DownloadJSControlType downloadType)
        {
            // With EntityName "Chart", an artifacts download gives "Chart.artifacts.zip", and a
            // style resource file gives "Chart.css".
            return registration.EntityName + (downloadType == DownloadJSControlType.Artifacts ? ".artifacts.zip" : "." + GetFileExtension(registration));
        }

        private static string GetFileExtension(ElementRegistration registration, DownloadJSControlType downloadType)
        {
            if (downloadType == DownloadJSControlType.Artifacts)
                return "zip";
            else
                return GetFileExtension(registration);
        }

        /// <summary>
        /// Only a resource whose SubElementType is "style" maps to "css". Action, Data, Page and
        /// script registrations all map to "js".
        /// </summary>
        internal static string GetFileExtension(ElementRegistration registration)
        {
            if (registration.ElementAttribute.Contains(ElementType.JavaScriptControlResource) && registration.SubElementType == "style")
                return "css";
            else
                return "js";
        }

        private static Data.DataTypes.FileData DownloadArtifacts(AbstractUserContext userContext, string entityId)
        {
            var registration = ConfigurationStorageService.GetInternal(userContext, entityId, true);
            return new FileData(GetFileName(registration, DownloadJSControlType.Artifacts), JSControlUtils.GetArtifactsZip(entityId));
        }

        /// <summary>
        /// Content comes from JSControlUtils by entity id; the reloaded registration only supplies
        /// the file name.
        /// </summary>
        private static FileData DownloadFile(AbstractUserContext userContext, string entityId)
        {
            var registration = ConfigurationStorageService.GetInternal(userContext, entityId, true);
            return new FileData(GetFileName(registration, DownloadJSControlType.File), JSControlUtils.GetJsFile(entityId));
        }
    }
}
