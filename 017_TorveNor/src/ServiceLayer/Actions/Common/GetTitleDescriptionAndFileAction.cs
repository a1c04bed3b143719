/*
 * Describes a user prompt that collects a title, a description and a file, and hands the answer to
 * a service delegate through the simple get-data base action. The constructors fall into two
 * families. Those taking a TitleAndDescription keep it as given, together with an optional
 * file-fetch delegate. Those taking a TitleDescriptionAndFile split it into a fresh
 * TitleAndDescription copy and a separately held file. Every constructor ends by calling
 * CreateHandlers, and FetchFile later chooses between the delegate and the held file.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Actions.Common
{
    [DataContract]
    public class GetTitleDescriptionAndFileAction : BaseSimpleGetDataAction<TitleDescriptionAndFile>
    {
        /// <summary>
        /// When set, FetchFile calls this delegate instead of returning the stored file. Only the
        /// overloads taking a TitleAndDescription, and UploadFileAction, assign it.
        /// </summary>
        protected InvokeServiceMethodWithReturn<FileData> fetchFileMethod;
        /// <summary>
        /// Title and description shown as the current answer, or null when no answer was supplied.
        /// Of the answer state, only this part is exposed as a DataMember, through CurrentAnswer.
        /// </summary>
        private TitleAndDescription currentAnswer;
        /// <summary>
        /// File split off a TitleDescriptionAndFile answer. Only those constructors assign it. It
        /// has no DataMember attribute, so DataContract serialization does not carry it and it
        /// lives only in the constructed object.
        /// </summary>
        private FileData currentFile;
        private TextType textType;
        /// <summary>
        /// Keeps the given TitleAndDescription by reference instead of copying it, unlike the
        /// TitleDescriptionAndFile overloads. currentFile stays null, so FetchFile returns null
        /// whenever fetchFileMethod is null too.
        /// </summary>
        public GetTitleDescriptionAndFileAction(string name, string description, InvokeServiceParamMethod<TitleDescriptionAndFile> serviceParamMethod, InvokeServiceMethodWithReturn<FileData> fetchFileMethod, string title, string label, TitleAndDescription currentAnswer)
            : base(name, description, serviceParamMethod, title, label)
        {
            this.currentAnswer = currentAnswer;
            this.fetchFileMethod = fetchFileMethod;
            CreateHandlers();
        }
        /// <summary>
        /// The field initializer runs before any constructor body, so the handler already exists
        /// when CreateHandlers assigns it.
        /// </summary>
        private readonly CLIActionHandler cliHandler = new CLIActionHandler("Decisions.CLI.Host.Actions.Common.GetTitleDescriptionAndFileActionHandler");

        /// <summary>
        /// Assigns the CLI, SilverLight and MVC handlers for this action type. Each constructor
        /// calls it as its last step, after the answer fields are set.
        /// </summary>
        private void CreateHandlers()
        {
            this.CLIActionHandler = cliHandler;
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("GetTitleDescriptionAndFileHandler");
            this.MvcActionHandler = new MvcActionHandler("GetTitleDescriptionAndFileHandler", true);
        }

        public GetTitleDescriptionAndFileAction(string name, string description, string category, InvokeServiceParamMethod<TitleDescriptionAndFile> serviceParamMethod, InvokeServiceMethodWithReturn<FileData> fetchFileMethod, string title, string label, TitleAndDescription currentAnswer)
            : base(name, description, category, serviceParamMethod, title, label)
        {
            this.currentAnswer = currentAnswer;
            this.fetchFileMethod = fetchFileMethod;
            CreateHandlers();
        }
        /// <summary>
        /// Splits the answer. Title and Description are copied into a new TitleAndDescription, so
        /// later changes to those two fields on the caller's object do not reach this action, while
        /// File goes to currentFile. A null answer leaves both null, and FetchFile then returns
        /// null unless a subclass sets fetchFileMethod.
        /// </summary>
        public GetTitleDescriptionAndFileAction(string name, string description, InvokeServiceParamMethod<TitleDescriptionAndFile> serviceParamMethod, string title, string label, TitleDescriptionAndFile currentAnswer)
            : base(name, description, serviceParamMethod, title, label)
        {
            if (currentAnswer == null)
            {
                this.currentAnswer = null;
                currentFile = null;
            }
            else
            {
                this.currentAnswer = new TitleAndDescription();
                this.currentAnswer.Title = currentAnswer.Title;
                this.currentAnswer.Description = currentAnswer.Description;
                currentFile = currentAnswer.File;
            }

            CreateHandlers();
        }
        /// <summary>
        /// Same split as the overload above, with a category passed to the base.
        /// </summary>
        public GetTitleDescriptionAndFileAction(string name, string description, string category, InvokeServiceParamMethod<TitleDescriptionAndFile> serviceParamMethod, string title, string label, TitleDescriptionAndFile currentAnswer)
            : base(name, description, category, serviceParamMethod, title, label)
        {
            if (currentAnswer == null)
            {
                this.currentAnswer = null;
                currentFile = null;
            }
            else
            {
                this.currentAnswer = new TitleAndDescription();
                this.currentAnswer.Title = currentAnswer.Title;
                this.currentAnswer.Description = currentAnswer.Description;
                currentFile = currentAnswer.File;
            }

            CreateHandlers();
        }

        /// <summary>
        /// Setting this replaces only the title and description. currentFile keeps what the
        /// constructor stored, so FetchFile is unaffected.
        /// </summary>
        [DataMember]
        public TitleAndDescription CurrentAnswer { get => currentAnswer; set { currentAnswer = value; } }

        /// <summary>
        /// Virtual, so subclasses can supply the file another way. userContext and entityId matter
        /// only to the delegate; without one they are ignored and currentFile, possibly null, is
        /// returned.
        /// </summary>
        public virtual FileData FetchFile(AbstractUserContext userContext, string entityId)
        {
            if (fetchFileMethod != null)
            {
                return fetchFileMethod(userContext, entityId);
            }
            return currentFile;
        }

        /// <summary>
        /// Like the TitleAndDescription overloads above, but sets TextType before storing the
        /// answer and creating the handlers.
        /// </summary>
        public GetTitleDescriptionAndFileAction(string name, string description, InvokeServiceParamMethod<TitleDescriptionAndFile> serviceParamMethod, InvokeServiceMethodWithReturn<FileData> fetchFileMethod, string title, string label, TitleAndDescription currentAnswer, TextType textType)
            : base(name, description, serviceParamMethod, title, label)
        {
            this.TextType = textType;
            this.currentAnswer = currentAnswer;
            this.fetchFileMethod = fetchFileMethod;
            CreateHandlers();
        }
        public GetTitleDescriptionAndFileAction(string name, string description, string category, InvokeServiceParamMethod<TitleDescriptionAndFile> serviceParamMethod, InvokeServiceMethodWithReturn<FileData> fetchFileMethod, string title, string label, TitleAndDescription currentAnswer, TextType textType)
            : base(name, description, category, serviceParamMethod, title, label)
        {
            this.TextType = textType;
            this.currentAnswer = currentAnswer;
            this.fetchFileMethod = fetchFileMethod;
            CreateHandlers();
        }
        /// <summary>
        /// Sets TextType first, then splits the answer exactly as the overloads without a TextType
        /// do.
        /// </summary>
        public GetTitleDescriptionAndFileAction(string name, string description, InvokeServiceParamMethod<TitleDescriptionAndFile> serviceParamMethod, string title, string label, TitleDescriptionAndFile currentAnswer, TextType textType)
            : base(name, description, serviceParamMethod, title, label)
        {
            this.TextType = textType;
            if (currentAnswer == null)
            {
                this.currentAnswer = null;
                currentFile = null;
            }
            else
            {
                this.currentAnswer = new TitleAndDescription();
                this.currentAnswer.Title = currentAnswer.Title;
                this.currentAnswer.Description = currentAnswer.Description;
                currentFile = currentAnswer.File;
            }
            CreateHandlers();
        }

        [DataMember]
        public TextType TextType { get { return textType; } set { textType = value; } }

        /// <summary>
        /// The three Ensure flags default to false. Among these constructors only the one below
        /// sets them from arguments, but they stay publicly settable afterwards.
        /// </summary>
        [DataMember]
        public bool EnsureTitleNotEmpty { get; set; }

        [DataMember]
        public bool EnsureDescriptionNotEmpty { get; set; }

        [DataMember]
        public bool EnsureFileNotEmpty { get; set; }

        /// <summary>
        /// Chains to the non-category TextType overload, so the answer split and CreateHandlers
        /// finish before the three flags are assigned from ensureTitle, ensureDescription and
        /// ensureFileUpload.
        /// </summary>
        public GetTitleDescriptionAndFileAction(string name, string description, InvokeServiceParamMethod<TitleDescriptionAndFile> serviceParamMethod, string title, string label, TitleDescriptionAndFile currentAnswer, TextType textType, bool ensureTitle, bool ensureDescription, bool ensureFileUpload) : this(name, description, serviceParamMethod, title, label, currentAnswer, textType)
        {
            this.EnsureTitleNotEmpty = ensureTitle;
            this.EnsureDescriptionNotEmpty = ensureDescription;
            this.EnsureFileNotEmpty = ensureFileUpload;
        }

        /// <summary>
        /// Category variant of the TextType overload. It has no ensure-flag counterpart, so the
        /// flags stay false when it is used.
        /// </summary>
        public GetTitleDescriptionAndFileAction(string name, string description, string category, InvokeServiceParamMethod<TitleDescriptionAndFile> serviceParamMethod, string title, string label, TitleDescriptionAndFile currentAnswer, TextType textType) : base(name, description, category, serviceParamMethod, title, label)
        {
            this.TextType = textType;
            if (currentAnswer == null)
            {
                this.currentAnswer = null;
                currentFile = null;
            }
            else
            {
                this.currentAnswer = new TitleAndDescription();
                this.currentAnswer.Title = currentAnswer.Title;
                this.currentAnswer.Description = currentAnswer.Description;
                currentFile = currentAnswer.File;
            }
            CreateHandlers();

        }
    }
}
