namespace ZalvoVia.Mvc.Host.Models
{
    using System;
    using System.Web;
    using TorveNor;
    using TorveNor.ServiceLayer;
    using TorveNor.ServiceLayer.Services.ConfigurationStorage;
    using TorveNor.ServiceLayer.Utilities;
    using ZalvoVia.Mvc.Host.Helpers;
    using ZalvoVia.Security;
    using Welnotec.Core;

    /// <summary>
    /// To display integration
    /// </summary>
    public class BaseIntegrationModel
    {
        /// <summary>
        /// Gets or sets the entity id.
        /// </summary>
        /// <value>
        /// The entity id.
        /// </value>
        public string EntityId { get; set; }

        /// <summary>
        /// Gets or sets the name of the element.
        /// </summary>
        /// <value>
        /// The name of the element.
        /// </value>
        public string ElementName { get; set; }

        /// <summary>
        /// Gets or sets the type of the element.
        /// </summary>
        /// <value>
        /// The type of the element.
        /// </value>
        public ElementType ElementType { get; set; }

        /// <summary>
        /// Gets or sets the folder id.
        /// </summary>
        /// <value>
        /// The folder id.
        /// </value>
        public string FolderId { get; set; }

        /// <summary>
        /// Gets or sets the authentication parameter.
        /// </summary>
        /// <value>
        /// The authentication parameter.
        /// </value>
        public string AuthenticationParam { get; set; }

        /// <summary>
        /// Gets or sets the user id.
        /// </summary>
        /// <value>
        /// The user id.
        /// </value>
        public string UserID { get; set; }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>
        /// The password.
        /// </value>
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets the authentication id.
        /// </summary>
        /// <value>
        /// The authentication id.
        /// </value>
        public string AuthId { get; set; }

        /// <summary>
        /// Gets or sets the type of the embed.
        /// </summary>
        /// <value>
        /// The type of the embed.
        /// </value>
        public string EmbedType { get; set; }
        
        /// <summary>
        /// Gets or sets the type of the selected size.
        /// </summary>
        /// <value>
        /// The type of the selected size.
        /// </value>
        public string SelectedSizeType { get; set; }

        /// <summary>
        /// Gets or sets the name of the refer by.
        /// </summary>
        /// <value>
        /// The refer by.
        /// </value>
        public ReferBy ReferBy { get; set; }

        /// <summary>
        /// Gets the refer by options.
        /// </summary>
        /// <value>
        /// The refer by options.
        /// </value>
        public ReferBy[] ReferByOptions
        {
            // A fresh array is built on every read, so callers may change the result without
            // affecting later reads.
            get
            {
                // Enum.GetValues returns the members in order of their underlying values, which is
                // the order the options are listed in.
                return Enum.GetValues(typeof(ReferBy)) as ReferBy[];
            }
        }
        /// <summary>
        /// Gets or sets the location.
        /// </summary>
        /// <value>
        /// The location.
        /// </value>
        public DisplayLocation Location { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="BaseIntegrationModel" /> is background.
        /// </summary>
        /// <value>
        ///   <c>true</c> if background; otherwise, <c>false</c>.
        /// </value>
        public bool Background { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="BaseIntegrationModel" /> is border.
        /// </summary>
        /// <value>
        ///   <c>true</c> if border; otherwise, <c>false</c>.
        /// </value>
        public bool Border { get; set; }

        /// <summary>
        /// Gets or sets the chrome.
        /// </summary>
        /// <value>
        /// The chrome.
        /// </value>
        public ChromeSetting Chrome { get; set; }

        /// <summary>
        /// Gets or sets the height.
        /// </summary>
        /// <value>
        /// The height.
        /// </value>
        public double Height { get; set; }

        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        /// <value>
        /// The width.
        /// </value>
        public double Width { get; set; }

        /// <summary>
        /// Gets or sets the alias.
        /// </summary>
        /// <value>
        /// The alias.
        /// </value>
        public string Alias { get; set; }

        /// <summary>
        /// Gets or sets the context of the editing.
        /// </summary>
        /// <value>
        /// The context of the editing.
        /// </value>
        public string EditingContext { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [automatic restart on complete].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [automatic restart on complete]; otherwise, <c>false</c>.
        /// </value>
        public bool AutoRestartOnComplete { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [show small top bar].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show small top bar]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowSmallTopBar { get; set; }

        /// <summary>
        /// Gets or sets the named sessions.
        /// </summary>
        /// <value>
        /// The named sessions.
        /// </value>
        public NamedSession[] NamedSessions { get; set; }

        /// <summary>
        /// Gets or sets the session value.
        /// </summary>
        /// <value>
        /// The session value.
        /// </value>
        public string SessionValue { get; set; }

        /// <summary>
        /// Gets or sets the credential.
        /// </summary>
        /// <value>
        /// The credential.
        /// </value>
        public Credential Credential { get; set; }

        /// <summary>
        /// Gets the credential options.
        /// </summary>
        /// <value>
        /// The credential options.
        /// </value>
        public Credential[] CredentialOptions
        {
            // A new array is returned on each access, so editing the list in a view does not carry
            // over to the next request.
            get
            {
                // Every declared Credential member is offered, so adding a member to the enum
                // makes it appear as an option with no change here.
                return Enum.GetValues(typeof(Credential)) as Credential[];
            }
        }

        /// <summary>
        /// Gets or sets the type of the URL display.
        /// </summary>
        /// <value>
        /// The type of the URL display.
        /// </value>
        public UrlDisplayType UrlDisplayType { get; set; }

        /// <summary>
        /// Gets the URL display type options.
        /// </summary>
        /// <value>
        /// The URL display type options.
        /// </value>
        public UrlDisplayType[] UrlDisplayTypeOptions
        {
            // Each read enumerates the enum again and returns a separate array.
            get
            {
                // The options follow the declared values of UrlDisplayType in ascending order, so
                // reordering the enum values reorders the list shown.
                return Enum.GetValues(typeof(UrlDisplayType)) as UrlDisplayType[];
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ViewIntegrationDetailsModel"/> is folder.
        /// </summary>
        /// <value>
        ///   <c>true</c> if folder; otherwise, <c>false</c>.
        /// </value>
        public bool IsFolder { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [enable page selection].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enable page selection]; otherwise, <c>false</c>.
        /// </value>
        public bool EnablePageSelection { get; set; }

        /// <summary>
        /// Gets or sets the display page.
        /// </summary>
        /// <value>
        /// The display page.
        /// </value>
        public string DisplayPage { get; set; }

        /// <summary>
        /// The embed type options
        /// </summary>
        public string[] EmbedTypeOptions = new string[] {"Sharepoint", "Website", "Direct url"};

        /// <summary>
        /// The size options
        /// </summary>
        public string[] SizeOptions = new string[] { "Auto", "Specify", "Maximum"};
    }
}
