using System;
using System.Linq;
using System.Web;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using Welnotec.Core;

namespace ZalvoVia.Mvc.Host.Models
{
    /// <summary>
    /// This class is mostly to have a place to hold the bulk of the Integration Setting view model in one place
    /// since creation seems to be broken into at least three Controller [Http]Get actions for:
    /// 
    /// New (Integration Component)
    /// Integration Settings (Component by design)
    /// Edit Integration Settings (By link or from properties component)
    /// 
    /// There may be some elements that could be moved back to the respective models, but this is fine.
    /// </summary>
    public class BaseIntegrationModel
    {
        public string EntityId { get; set; }
        public string ElementName { get; set; }
        public ElementType ElementType { get; set; }
        public string FolderId { get; set; }
        public string AuthenticationParam { get; set; }
        public string UserID { get; set; }
        public string Password { get; set; }
        public string AuthId { get; set; }
        public string EmbedType { get; set; }
        /// <summary>
        /// A public field rather than a property, so model binding never fills it from a posted
        /// form. The three choices always come from this initializer.
        /// </summary>
        public string[] EmbedTypeOptions = new[] { "Sharepoint", "Website", "Direct url" };
        public string SelectedSizeType { get; set; }
        /// <summary>
        /// Also a field, so the offered sizes are never replaced by posted values.
        /// </summary>
        public string[] SizeOptions = new[] { "Auto", "Specify", "Maximum" };
        public ReferBy ReferBy { get; set; }
        /// <summary>
        /// Built anew from the enum on every read, so it always lists every ReferBy value, ordered
        /// by underlying value. Being get-only, it is never bound from a request. The same holds
        /// for CredentialOptions and UrlDisplayTypeOptions.
        /// </summary>
        public ReferBy[]  ReferByOptions => Enum.GetValues(typeof(ReferBy)) as ReferBy[];
        public DisplayLocation Location { get; set; }
        public bool Background { get; set; }
        public bool Border { get; set; }
        public ChromeSetting Chrome { get; set; }
        public double Height { get; set; }
        public double Width { get; set; }
        public string Alias { get; set; }
        public string ServiceUrl { get; set; }
        public bool OverrideServiceUrl { get; set; }
        public string EditingContext { get; set; }
        public bool AutoRestartOnComplete { get; set; }
        public bool ShowSmallTopBar { get; set; }
        public TorveNor.ServiceLayer.Utilities.NamedSession[] NamedSessions { get; set; }
        public string SessionValue { get; set; }
        public string SessionId { get; set; }
        public Credential Credential { get; set; }
        public Credential[] CredentialOptions => Enum.GetValues(typeof(Credential)) as Credential[];
        public UrlDisplayType UrlDisplayType { get; set; }
        public UrlDisplayType[] UrlDisplayTypeOptions => Enum.GetValues(typeof(UrlDisplayType)) as UrlDisplayType[];
        public bool IsFolder { get; set; }
        public bool EnablePageSelection { get; set; }
        public string DisplayPage { get; set; }
        public bool Shadow { get; set; }
        public bool Spacings { get; set; }
        public string BackgroundColor { get; set; }
        public int BorderWidth { get; set; }
        public string BorderColor { get; set; }
        public string BoxShadow { get; set; }
        public int OuterMargin { get; set; }
        public int InnerMargin { get; set; }
        public TorveNor.Design.ServiceReferenceType ServiceReferenceType { get; set; }
    }
}
