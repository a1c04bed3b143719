/*
 * Defines prompt actions that ask a user for one value and pass it back to a service callback.
 * BaseSimpleGetDataAction<T> holds the callback, the dialog title and label, and the OK and Cancel
 * action names; its Process forwards the answer only when a callback exists. BaseGetDataAction<T>
 * adds a prefilled CurrentAnswer. Each concrete action fixes T and, in its main constructor,
 * assigns some of the CLI, web-form, MVC and Silverlight handlers after the base constructor has
 * run, so assignments in a subclass constructor replace them. Overloads without a category pass
 * null for it. TitleAndDescription and its file-carrying subclass are plain data contracts, and
 * the first is the answer type of GetTitleAndDescriptionAction.
 */
using System;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.Utilities;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.ServiceLayer.Actions.Common
{
    #region Edit descriptions

    /// <summary>
    /// A contract with a single Description property, which carries a rich-text editor attribute
    /// and a property classification. The class itself holds no logic.
    /// </summary>
    [DataContract]
    public class EditDescription
    {
        string description;

        public EditDescription()
        {
        }
        
        [DataMember]
        [RichTextInputEditor]
        [PropertyClassification(new string[] { "Default" }, "Description", 10)]
        public string Description
        {
            get { return this.description; }
            set { this.description = value; }
        }
    }



    #endregion

    #region Title and description

    /// <summary>
    /// The answer type for GetTitleAndDescriptionAction. The parameterless constructor leaves both
    /// strings null, and the two-argument one stores them as given.
    /// </summary>
    [DataContract]
    public class TitleAndDescription
    {
        string title;
        string description;

        public TitleAndDescription()
        { 
        }

        public TitleAndDescription(string title, string description)
        {
            this.title = title;
            this.description = description;
        }

        [DataMember]
        public string Title
        {
            get { return this.title; }
            set { this.title = value;}
        }

        [DataMember]
        public string Description
        {
            get { return this.description; }
            set { this.description = value;}
        }


    }

    /// <summary>
    /// Adds a FileData to the title and description. Because the base type is also a DataContract,
    /// the inherited Title and Description remain data members alongside File.
    /// </summary>
    [DataContract]
    public class TitleDescriptionAndFile : TitleAndDescription
    {
        FileData file;
        [DataMember]
        public FileData File
        {
            get { return this.file; }
            set { this.file = value;}
        }

    }

    #endregion

    #region Base Get Data Action
    /// <summary>
    /// The base for prompts that have an answer of type T but keep no prefilled answer.
    /// GetFileAction builds on this class directly and keeps its own starting file, while the other
    /// prompts go through BaseGetDataAction&lt;T&gt;.
    /// </summary>
    [DataContract]
    public class BaseSimpleGetDataAction<T> : BaseActionType
    {
        /// <summary>
        /// Protected so subclasses can reach the callback. It may be null, and Process tolerates
        /// that.
        /// </summary>
        protected InvokeServiceParamMethod<T> serviceParamMethod;

        string title;
        string label;
        /// <summary>
        /// This overload passes a null category to the six-argument constructor, which stores the
        /// callback, title and label.
        /// </summary>
        public BaseSimpleGetDataAction(string name, string description, InvokeServiceParamMethod<T> serviceParamMethod, string title, string label)
            : this(name, description, null, serviceParamMethod, title, label)
        {
        }
        /// <summary>
        /// Defaults for the two dialog action names. ConfirmWithBoolAnswerAction replaces both with
        /// its button labels, and GetStringGoToFolderAction replaces them with "DONE" and null.
        /// Because those assignments run after this initializer and the base constructor, they
        /// always win.
        /// </summary>
        string _okActionName = "OK";
        string _cancelActionName = "CANCEL";

        public BaseSimpleGetDataAction(string name, string description, string category, InvokeServiceParamMethod<T> serviceParamMethod, string title, string label)
            : base(name, description, category)
        {
            this.serviceParamMethod = serviceParamMethod;
            this.title = title;
            this.label = label;
        }
        [DataMember]
        public string Title
        {
            get { return this.title; }
            set { this.title = value; }
        }

        [DataMember]
        public string Label
        {
            get { return this.label; }
            set { this.label = value; }
        }

        [DataMember]
        public string OkActionName
        {
            get { return _okActionName; }
            set { _okActionName = value; }
        }

        [DataMember]
        public string CancelActionName
        {
            get { return _cancelActionName; }
            set { _cancelActionName = value; }
        }

        /// <summary>
        /// Forwards the answer to the callback together with the caller's context and entity ID.
        /// When no callback was supplied, the answer is dropped without error. Exceptions thrown by
        /// the callback propagate to the caller.
        /// </summary>
        public void Process( AbstractUserContext context, string entityID, T answer )
        {
            if ( this.serviceParamMethod != null )
                this.serviceParamMethod(context, entityID, answer);
        }
    }

    /// <summary>
    /// Adds CurrentAnswer, the value the prompt starts from. When T is a value type such as int or
    /// DateTime it always holds a value; for reference and nullable types it may be null.
    /// </summary>
    [DataContract]
    public class BaseGetDataAction<T> : BaseSimpleGetDataAction<T>
    {
        /// <summary>
        /// Set once by either constructor and afterwards changed only through the CurrentAnswer
        /// setter.
        /// </summary>
        T currentAnswer;

        public BaseGetDataAction(string name, string description, InvokeServiceParamMethod<T> serviceParamMethod, string title, string label, T currentAnswer)
            : base(name, description, serviceParamMethod, title, label)
        {
            this.currentAnswer = currentAnswer;
        }

        public BaseGetDataAction(string name, string description, string category, InvokeServiceParamMethod<T> serviceParamMethod, string title, string label, T currentAnswer)
            : base(name, description, category, serviceParamMethod, title, label)
        {
            this.currentAnswer = currentAnswer;
        }

        [DataMember]
        public T CurrentAnswer
        {
            get { return this.currentAnswer; }
            set { this.currentAnswer = value; }
        }
    }
    #endregion

    #region GET STRING

    /// <summary>
    /// The KnownType entry lets the data contract serializer accept a GetStringGoToFolderAction
    /// wherever a GetStringAction is declared.
    /// </summary>
    [DataContract]
    [KnownType(typeof(GetStringGoToFolderAction))]
    public class GetStringAction : BaseGetDataAction<string>
    {
        [DataMember]
        public bool ShowCopyText { get; set; }

        /// <summary>
        /// The shortest overload: null category, null current answer and GetTextType.ShortText.
        /// ShowCopyText ends up false through the chain.
        /// </summary>
        public GetStringAction(string name, string description, InvokeServiceParamMethod<string> serviceParamMethod, string title, string label)
            : this(name, description, null, serviceParamMethod, title, label, null, GetTextType.ShortText)
        {
        }

        /// <summary>
        /// These overloads pass the arguments down unchanged, so the ten-argument constructor is
        /// where every path ends.
        /// </summary>
        public GetStringAction(string name, string description, InvokeServiceParamMethod<string> serviceParamMethod, string title, string label, string currentAnswer, GetTextType textType)
            // ReSharper disable once IntroduceOptionalParameters.Local
            : this(name, description, null, serviceParamMethod, title, label, currentAnswer, textType)
        {
        }

        public GetStringAction(string name, string description, string category, InvokeServiceParamMethod<string> serviceParamMethod, string title, string label, string currentAnswer, GetTextType textType)
            // ReSharper disable once IntroduceOptionalParameters.Local
            : this(name, description, category, serviceParamMethod, title, label, currentAnswer, textType, false)
        {
        }

        /// <summary>
        /// These handler fields are created by field initializers before any constructor body runs,
        /// so the main constructor below can assign them.
        /// </summary>
        private readonly CLIActionHandler cliHandler = new CLIActionHandler("Decisions.CLI.Host.Actions.Common.GetStringActionHandler");
        private readonly WebFormActionHandler webHandler = new WebFormActionHandler("ZalvoVia.Host.Actions.Handlers.Concrete.GetStringActionHandler");
        private readonly MvcActionHandler mvcHandler = new MvcActionHandler("GetStringActionHandler", true);
        /// <summary>
        /// The constructor every other overload reaches. It stores the copy-text flag and text
        /// type, then wires all four handlers and the window-size key.
        /// </summary>
        public GetStringAction(string name, string description, string category, InvokeServiceParamMethod<string> serviceParamMethod, string title, string label, string currentAnswer, GetTextType textType, bool showCopyText)
            : base(name, description, category, serviceParamMethod, title, label, currentAnswer)
        {
            this.ShowCopyText = showCopyText;
            this.textType = textType;
            this.CLIActionHandler = cliHandler;
            this.WebFormActionHandler = webHandler;
            this.MvcActionHandler = mvcHandler;
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("GetStringActionHandler");
            // The window-size key joins the category and the name with "||", using "NoCat" when
            // the category is null. For example, Category "Docs" with Name "Rename" gives
            // "Docs||Rename", and a null Category gives "NoCat||Rename". The key is assigned once
            // here, so later changes to Category or Name do not update it.
            this.PersistWindowSizeKey = (this.Category ?? "NoCat") + "||" + this.Name;
        }

        GetTextType textType;
        [DataMember]
        public GetTextType TextType
        {
            get { return this.textType; }
            set { this.textType = value; }
        }

        /// <summary>
        /// No constructor sets this flag, so it starts false until a caller sets it.
        /// </summary>
        [DataMember]
        public bool EnforceNotEmptyRule { get; set; }

        /// <summary>
        /// Both dimensions stay null unless a caller sets them; no constructor assigns either one.
        /// </summary>
        [DataMember]
        public double? DialogHeight { get; set; }
        [DataMember]
        public double? DialogWidth { get; set; }
    }

    /// <summary>
    /// A string prompt that keeps the CLI, web-form and MVC handlers from GetStringAction but uses
    /// its own Silverlight handler, its own refresh scope and its own action names. It always uses
    /// short text.
    /// </summary>
    [DataContract]
    public class GetStringGoToFolderAction : GetStringAction
    {
        public GetStringGoToFolderAction(string name, string description, InvokeServiceParamMethod<string> serviceParamMethod, string title, string label, string currentAnswer) : this(name, description, null, serviceParamMethod, title, label, currentAnswer)
        {
        }
        public GetStringGoToFolderAction(string name, string description, string category, InvokeServiceParamMethod<string> serviceParamMethod, string title, string label, string currentAnswer)
            : base(name, description, category, serviceParamMethod, title, label, currentAnswer, GetTextType.ShortText)
        {
            // These assignments run after GetStringAction's constructor has finished. They
            // therefore replace the Silverlight handler it set and the default OK and CANCEL
            // names, and CancelActionName ends up null.
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("GetStringGoToFolderActionHandler");
            // This is the only action in this file that sets a refresh scope.
            this.RefreshScope = ActionRefreshScope.TreeAndOwningFolder;
            this.OkActionName = "DONE";
            this.CancelActionName = null;
        }
    }

    #endregion

    #region GET DATE
    /// <summary>
    /// A DateTime prompt. Because DateTime is a value type, CurrentAnswer always holds a date.
    /// </summary>
    [DataContract]
    public class GetDateTimeAction : BaseGetDataAction<DateTime>
    {
        public GetDateTimeAction(string name, string description, InvokeServiceParamMethod<DateTime> serviceParamMethod, string title, string label, DateTime currentAnswer)
            : this(name, description, null, serviceParamMethod, title, label, currentAnswer) 
        {
        }
        private readonly CLIActionHandler cliHandler = new CLIActionHandler("Decisions.CLI.Host.Actions.Common.GetDateTimeActionHandler");
        private readonly WebFormActionHandler webHandler = new WebFormActionHandler("ZalvoVia.Host.Actions.Handlers.Concrete.GetDateTimeActionHandler");
        private readonly MvcActionHandler mvcHandler = new MvcActionHandler("GetDateTimeActionHandler", true);
        /// <summary>
        /// The main constructor assigns all four handlers and adds no other state.
        /// </summary>
        public GetDateTimeAction(string name, string description, string category, InvokeServiceParamMethod<DateTime> serviceParamMethod, string title, string label, DateTime currentAnswer)
            : base(name, description, category, serviceParamMethod, title, label, currentAnswer)
        {
            this.CLIActionHandler = cliHandler;
            this.WebFormActionHandler = webHandler;
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("GetDateTimeActionHandler");
            this.MvcActionHandler = mvcHandler;
        }

    }

    #endregion

    #region GET TIME SPAN
    /// <summary>
    /// A TimeSpan prompt. It follows the DateTime prompt, except that its MVC handler is created
    /// inside the constructor instead of being held in a field, so each instance still gets its own
    /// handler.
    /// </summary>
    [DataContract]
    public class GetTimeSpanAction : BaseGetDataAction<TimeSpan>
    {
        public GetTimeSpanAction(string name, string description, InvokeServiceParamMethod<TimeSpan> serviceParamMethod, string title, string label, TimeSpan currentAnswer)
            : this(name, description, null, serviceParamMethod, title, label, currentAnswer)
        {
        }
        private readonly CLIActionHandler cliHandler = new CLIActionHandler("Decisions.CLI.Host.Actions.Common.GetTimeSpanActionHandler");
        private readonly WebFormActionHandler webHandler = new WebFormActionHandler("ZalvoVia.Host.Actions.Handlers.Concrete.GetTimeSpanActionHandler");
        public GetTimeSpanAction(string name, string description, string category, InvokeServiceParamMethod<TimeSpan> serviceParamMethod, string title, string label, TimeSpan currentAnswer)
            : base(name, description, category, serviceParamMethod, title, label, currentAnswer)
        {
            this.CLIActionHandler = cliHandler;
            this.WebFormActionHandler = webHandler;
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("GetTimeSpanActionHandler");
            this.MvcActionHandler = new MvcActionHandler("GetTimeSpanActionHandler", true);
        }

    }
    #endregion


    #region GET INT
    /// <summary>
    /// An integer prompt that carries MinValue and MaxValue as data members. This class stores the
    /// bounds without checking CurrentAnswer against them or checking their order.
    /// </summary>
    [DataContract]
    public class GetIntAction : BaseGetDataAction<int>
    {
        int minValue;
        [DataMember]
        public int MinValue
        {
            get { return this.minValue; }
            set { this.minValue = value; }
        }

        int maxValue;
        [DataMember]
        public int MaxValue
        {
            get { return this.maxValue; }
            set { this.maxValue = value; }
        }

        /// <summary>
        /// The overload with bounds. It passes a null category to the nine-argument constructor.
        /// </summary>
        public GetIntAction(string name, string description, InvokeServiceParamMethod<int> serviceParamMethod, string title, string label, int currentAnswer, int minValue, int maxValue)
            : this(name, description, null, serviceParamMethod, title, label, currentAnswer, minValue, maxValue) { }
        /// <summary>
        /// The overload without bounds. It passes a null category to the seven-argument
        /// constructor.
        /// </summary>
        public GetIntAction(string name, string description, InvokeServiceParamMethod<int> serviceParamMethod, string title, string label, int currentAnswer)
            : this(name, description, null, serviceParamMethod, title, label, currentAnswer) { }


        private readonly CLIActionHandler cliHandler = new CLIActionHandler("Decisions.CLI.Host.Actions.Common.GetIntActionHandler");
        private readonly WebFormActionHandler webHandler = new WebFormActionHandler("ZalvoVia.Host.Actions.Handlers.Concrete.GetIntActionHandler");
        private readonly MvcActionHandler mvcHandler = new MvcActionHandler("GetIntActionHandler", true);
        /// <summary>
        /// The constructor with bounds. It wires all four handlers, then copies the given minimum
        /// and maximum into the properties.
        /// </summary>
        public GetIntAction(string name, string description, string category, InvokeServiceParamMethod<int> serviceParamMethod, string title, string label, int currentAnswer, int minValue, int maxValue)
            : base(name, description, category, serviceParamMethod, title, label, currentAnswer)
        {
            this.CLIActionHandler = cliHandler;
            this.WebFormActionHandler = webHandler;
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("GetIntActionHandler");
            this.MvcActionHandler = mvcHandler;
            this.MinValue = minValue;
            this.MaxValue = maxValue;
        }
        /// <summary>
        /// The constructor without bounds. MinValue and MaxValue keep their default of 0 unless a
        /// caller sets the properties afterwards.
        /// </summary>
        public GetIntAction(string name, string description, string category, InvokeServiceParamMethod<int> serviceParamMethod, string title, string label, int currentAnswer)
            : base(name, description, category, serviceParamMethod, title, label, currentAnswer)
        {
            this.CLIActionHandler = cliHandler;
            this.WebFormActionHandler = webHandler;
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("GetIntActionHandler");
            this.MvcActionHandler = mvcHandler;
            this.MinValue = minValue;
            this.MaxValue = maxValue;
        }
    }
    #endregion

    #region GET DECIMAL
    /// <summary>
    /// A decimal prompt. Like the TimeSpan prompt, it holds its CLI and web-form handlers in fields
    /// but creates the MVC handler inside the constructor.
    /// </summary>
    [DataContract]
    public class GetDecimalAction : BaseGetDataAction<decimal>
    {
        public GetDecimalAction(string name, string description, InvokeServiceParamMethod<decimal> serviceParamMethod, string title, string label, decimal currentAnswer)
            : this(name, description, null, serviceParamMethod, title, label, currentAnswer)
        {
        }
        private readonly CLIActionHandler cliHandler = new CLIActionHandler("Decisions.CLI.Host.Actions.Common.GetDecimalActionHandler");
        private readonly WebFormActionHandler webHandler = new WebFormActionHandler("ZalvoVia.Host.Actions.Handlers.Concrete.GetDecimalActionHandler");
        public GetDecimalAction(string name, string description, string category, InvokeServiceParamMethod<decimal> serviceParamMethod, string title, string label, decimal currentAnswer)
            : base(name, description, category, serviceParamMethod, title, label, currentAnswer)
        {
            this.CLIActionHandler = cliHandler;
            this.WebFormActionHandler = webHandler;
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("GetDecimalActionHandler");
            this.MvcActionHandler = new MvcActionHandler("GetDecimalActionHandler", true);
        }
    }
    #endregion

    #region GET NULLABLE DECIMAL
    /// <summary>
    /// A nullable-decimal prompt, so both CurrentAnswer and the answer passed to the callback may
    /// be null. All four handlers are created inside the constructor rather than held in fields.
    /// </summary>
    [DataContract]
    public class GetNullableDecimalAction : BaseGetDataAction<decimal?>
    {
        public GetNullableDecimalAction(string name, string description, InvokeServiceParamMethod<decimal?> serviceParamMethod, string title, string label, decimal? currentAnswer)
            : this(name, description, null, serviceParamMethod, title, label, currentAnswer)
        {
        }

        public GetNullableDecimalAction(string name, string description, string category, InvokeServiceParamMethod<decimal?> serviceParamMethod, string title, string label, decimal? currentAnswer) : base(name, description, category, serviceParamMethod, title, label, currentAnswer)
        {
            this.CLIActionHandler = new CLIActionHandler("Decisions.CLI.Host.Actions.Common.GetNullableDecimalActionHandler");
            this.WebFormActionHandler = new WebFormActionHandler("ZalvoVia.Host.Actions.Handlers.Concrete.GetNullableDecimalActionHandler");
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("GetNullableDecimalActionHandler");
            this.MvcActionHandler = new MvcActionHandler("GetNullableDecimalActionHandler", true);
        }
    }
    #endregion


    #region GET BOOL
    /// <summary>
    /// A bool prompt. The main constructor assigns all four handlers, and CurrentAnswer always
    /// holds true or false.
    /// </summary>
    [DataContract]
    public class GetBoolAction : BaseGetDataAction<bool>
    {

        public GetBoolAction(string name, string description, InvokeServiceParamMethod<bool> serviceParamMethod, string title, string label, bool currentAnswer)
            : this(name, description, null, serviceParamMethod, title, label, currentAnswer)
        {
        }
        private readonly CLIActionHandler cliHandler = new CLIActionHandler("Decisions.CLI.Host.Actions.Common.GetBoolActionHandler");
        private readonly WebFormActionHandler webHandler = new WebFormActionHandler("ZalvoVia.Host.Actions.Handlers.Concrete.GetBoolActionHandler");
        private readonly MvcActionHandler mvcHandler = new MvcActionHandler("GetBoolActionHandler", true);
        public GetBoolAction(string name, string description, string category, InvokeServiceParamMethod<bool> serviceParamMethod, string title, string label, bool currentAnswer)
            : base(name, description, category, serviceParamMethod, title, label, currentAnswer)
        {
            this.CLIActionHandler = cliHandler;
            this.WebFormActionHandler = webHandler;
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("GetBoolActionHandler");
            this.MvcActionHandler = mvcHandler;
        }
    }
    #endregion

    #region CONFIRM WITH BOOL ANSWER
    /// <summary>
    /// A bool prompt with its own answer label and button labels. Only the MVC handler is assigned
    /// in this class.
    /// </summary>
    [DataContract]
    public class ConfirmWithBoolAnswerAction : BaseGetDataAction<bool>
    {
        [DataMember]
        public string AnswerLabel { get; set; }

        public ConfirmWithBoolAnswerAction(string name, string description, InvokeServiceParamMethod<bool> serviceParamMethod, string title, string label, string answerLabel, bool currentAnswer, string confirmButtonLabel, string nonConfirmButtonLabel)
            : this(name, description, null, serviceParamMethod, title, label, answerLabel, currentAnswer, confirmButtonLabel, nonConfirmButtonLabel)
        {
        }
        private readonly MvcActionHandler mvcHandler = new MvcActionHandler("ConfirmWithBoolAnswerActionHandler", true);
        public ConfirmWithBoolAnswerAction(string name, string description, string category, InvokeServiceParamMethod<bool> serviceParamMethod, string title, string label, string answerLabel, bool currentAnswer, string confirmButtonLabel, string nonConfirmButtonLabel)
            : base(name, description, category, serviceParamMethod, title, label, currentAnswer)
        {
            // AnswerLabel is a separate data member from Label, so the prompt can carry both a
            // label and a label for the answer itself.
            this.AnswerLabel = answerLabel;
            // The button labels replace the default OK and CANCEL names. Passing null for either
            // label leaves that name null.
            this.OkActionName = confirmButtonLabel;
            this.CancelActionName = nonConfirmButtonLabel;
            this.MvcActionHandler = mvcHandler;
        }
    }
    #endregion

    #region GET FILE
    /// <summary>
    /// A file prompt with two ways to supply the starting file. The constructors that take a
    /// FileData store it directly, and the ones that take a fetch callback store that instead;
    /// FetchFile prefers the callback. The class also carries a filter, a drag-and-drop flag and an
    /// empty-file rule for the handlers.
    /// </summary>
    [DataContract]
    public class GetFileAction : BaseSimpleGetDataAction<FileData>
    {
        FileFilter filter;
        /// <summary>
        /// Not marked DataMember, so data-contract serialization leaves it out. It is returned
        /// through FetchFile.
        /// </summary>
        FileData currentAnswer;

        /// <summary>
        /// Set only by the two constructors that take it. When it is non-null, FetchFile calls it
        /// instead of returning currentAnswer.
        /// </summary>
        InvokeServiceMethodWithReturn<FileData> fetchFileMethod;

        private readonly CLIActionHandler cliHandler = new CLIActionHandler("Decisions.CLI.Host.Actions.Common.GetFileActionHandler");
        private readonly MvcActionHandler mvcHandler = new MvcActionHandler("GetFileActionHandler", true);
        public GetFileAction(string name, string description, InvokeServiceParamMethod<FileData> serviceParamMethod, string title, string label, bool isDragDropTarget, FileData currentAnswer)
            : base(name, description, serviceParamMethod, title, label)
        {
            this.currentAnswer = currentAnswer;
            this.isDragDropTarget = isDragDropTarget;
            CreateHandlers();
        }

        /// <summary>
        /// Every constructor calls this method. It runs in the constructor body, after the field
        /// initializers have created cliHandler and mvcHandler, so it assigns non-null handler
        /// objects.
        /// </summary>
        void CreateHandlers()
        {
            this.CLIActionHandler = this.cliHandler;
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("GetFileActionHandler");
            this.MvcActionHandler = this.mvcHandler;
        }
        public GetFileAction(string name, string description, string category, InvokeServiceParamMethod<FileData> serviceParamMethod, string title, string label, bool isDragDropTarget, FileData currentAnswer)
            : base(name, description, category, serviceParamMethod, title, label)
        {
            this.currentAnswer = currentAnswer;
            this.isDragDropTarget = isDragDropTarget;
            CreateHandlers();
        }

        public GetFileAction(string name, string description, InvokeServiceParamMethod<FileData> serviceParamMethod, 
                        InvokeServiceMethodWithReturn<FileData> fetchFileMethod, string title, string label, bool isDragDropTarget)
            : base(name, description, serviceParamMethod, title, label)
        {
            this.fetchFileMethod = fetchFileMethod;
            this.isDragDropTarget = isDragDropTarget;
            CreateHandlers();
        }

        public GetFileAction(string name, string description, string category, InvokeServiceParamMethod<FileData> serviceParamMethod, 
                        InvokeServiceMethodWithReturn<FileData> fetchFileMethod, string title, string label, bool isDragDropTarget)
            : base(name, description, category, serviceParamMethod, title, label)
        {
            this.fetchFileMethod = fetchFileMethod;
            this.isDragDropTarget = isDragDropTarget;
            CreateHandlers();
        }

        /// <summary>
        /// Every constructor overwrites this initial true with its own argument.
        /// </summary>
        bool isDragDropTarget = true; 
        [DataMember]
        public bool IsDragDropTarget
        {
            get { return this.isDragDropTarget; }
            set { this.isDragDropTarget = value; }
        }

        /// <summary>
        /// When true, an empty file is not accepted as the answer.
        /// </summary>
        [DataMember]
        public bool EnsureFileNotEmpty { get; set; }

        /// <summary>
        /// No constructor sets the filter, so it is null until assigned.
        /// </summary>
        [DataMember]
        public FileFilter Filter
        {
            get { return this.filter; }
            set { this.filter = value; }
        }

        /// <summary>
        /// Returns the callback's result when a callback exists, and the stored currentAnswer
        /// otherwise. The callback constructors never set currentAnswer, so building through one of
        /// them with a null callback makes this return null.
        /// </summary>
        public FileData FetchFile(AbstractUserContext userContext, string entityID)
        {
            if (fetchFileMethod != null)
                return fetchFileMethod(userContext, entityID);
            return currentAnswer;
        }
    }
    #endregion
    #region GET TITLE AND DESCRIPTION
    /// <summary>
    /// A prompt for a title and description pair. Overloads without currentAnswer pass a null
    /// TitleAndDescription, and overloads without textType leave TextType at its default value.
    /// </summary>
    [DataContract]
    public class GetTitleAndDescriptionAction : BaseGetDataAction<TitleAndDescription>
    {
        public GetTitleAndDescriptionAction(string name, string description, InvokeServiceParamMethod<TitleAndDescription> serviceParamMethod, string title, string label)
            : this(name, description, null, serviceParamMethod, title, label, (TitleAndDescription)null)
        {
        }

        public GetTitleAndDescriptionAction(string name, string description, string category, InvokeServiceParamMethod<TitleAndDescription> serviceParamMethod, string title, string label)
            : this(name, description, category, serviceParamMethod, title, label, (TitleAndDescription)null)
        {
        }

        public GetTitleAndDescriptionAction(string name, string description, InvokeServiceParamMethod<TitleAndDescription> serviceParamMethod, string title, string label, TitleAndDescription currentAnswer)
            : this(name, description, null, serviceParamMethod, title, label, currentAnswer)
        {
        }

        private readonly CLIActionHandler cliHandler = new CLIActionHandler("Decisions.CLI.Host.Actions.Common.GetTitleAndDescriptionActionHandler");
        private readonly WebFormActionHandler webHandler = new WebFormActionHandler("ZalvoVia.Host.Actions.Handlers.Concrete.GetTitleAndDescriptionActionHandler");
        private readonly MvcActionHandler mvcHandler = new MvcActionHandler("GetTitleAndDescriptionActionHandler", true);
        /// <summary>
        /// Every overload that takes no text type ends here. It wires the CLI, web-form, MVC and
        /// Silverlight handlers from the fields above.
        /// </summary>
        public GetTitleAndDescriptionAction(string name, string description, string category, InvokeServiceParamMethod<TitleAndDescription> serviceParamMethod, string title, string label, TitleAndDescription currentAnswer)
            : base(name, description, category, serviceParamMethod, title, label, currentAnswer)
        {
            this.CLIActionHandler = cliHandler;
            this.WebFormActionHandler = webHandler;
            this.MvcActionHandler = mvcHandler;
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("GetTitleAndDescriptionActionHandler");
        }

        public GetTitleAndDescriptionAction(string name, string description, InvokeServiceParamMethod<TitleAndDescription> serviceParamMethod, string title, string label, TitleAndDescription currentAnswer, TextType textType)
            : this(name, description, null, serviceParamMethod, title, label, currentAnswer, textType)
        {
        }
        /// <summary>
        /// The same handler wiring as the constructor above, plus the given text type.
        /// </summary>
        public GetTitleAndDescriptionAction(string name, string description, string category, InvokeServiceParamMethod<TitleAndDescription> serviceParamMethod, string title, string label, TitleAndDescription currentAnswer, TextType textType)
            : base(name, description, category, serviceParamMethod, title, label, currentAnswer)
        {
            this.textType = textType;
            this.CLIActionHandler = cliHandler;
            this.WebFormActionHandler = webHandler;
            this.MvcActionHandler = mvcHandler;
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("GetTitleAndDescriptionActionHandler");
        }

        TextType textType;
        [DataMember]
        public TextType TextType
        {
            get { return this.textType; }
            set { this.textType = value; }
        }

        /// <summary>
        /// Neither not-empty flag is set by a constructor, so both start false until a caller sets
        /// them.
        /// </summary>
        [DataMember]
        public bool EnsureTitleNotEmpty { get; set; }

        [DataMember]
        public bool EnsureDescriptionNotEmpty { get; set; }
    }
    #endregion
}
