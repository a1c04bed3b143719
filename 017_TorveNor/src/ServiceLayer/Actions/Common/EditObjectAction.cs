/*
 * Defines an action that puts an object in front of an editor and applies the result. The object
 * comes from one of two sources. Some constructors take a getValue delegate. Others take a fixed
 * value, with an optional beforeRegistration hook or a SimpleDelegate. GetContextID gets the
 * object through GetValue and hands it to RegisterContextIDFromObject, which wraps it in a context
 * provider, subscribes OnContextEditCompleted and registers it. On a Saved edit with no fatal
 * issue, SetValue passes the edited target to the setValue delegate.
 */
using System;
using System.Linq;
using TorveNor.Design.Properties;
using System.Runtime.Serialization;
using System.CodeDom.Compiler;

using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Actions.Common
{
	[DataContract]
	public class EditObjectAction : BaseActionType
	{
		#region Fields
		/// <summary>
		/// The getter is used only when value is null, which happens only with the getValue
		/// constructors.
		/// </summary>
		protected GetValueDelegate getValue;
		protected SetValueDelegate setValue;

		/// <summary>
		/// This hook runs on the fixed value each time GetValue is called, before registration.
		/// </summary>
		protected SetValueDelegate beforeRegistration;

		/// <summary>
		/// This is set only by the constructors that take an object; each of them rejects null.
		/// </summary>
		protected readonly object value;
		/// <summary>
		/// This holds the callback invoked by SetSimpleValue; it is set only by the SimpleDelegate
		/// constructor.
		/// </summary>
		private readonly SimpleDelegate _simple;

		#endregion Fields
		#region Properties

		string _okActionName = "OK";
		[DataMember]
		public string OkActionName
		{
			get { return _okActionName; }
			set { _okActionName = value; }
		}

		string _cancelActionName = "CANCEL";
		[DataMember]
		public string CancelActionName
		{
			get { return _cancelActionName; }
			set { _cancelActionName = value; }
		}

		[DataMember]
		public string Title { get; set; }

		[DataMember]
		public bool IsReadOnly { get; set; }

		[DataMember]
		public PropertyEditorType EditorType { get; set; }

		#endregion Properties
		#region Constructors

		/// <summary>
		/// Subclasses using this constructor set neither value nor getValue, so they must supply
		/// the object another way, as AddEntityAction does.
		/// </summary>
		protected EditObjectAction( string name, string description, string category, string title )
            : base( name, description, category )
		{
			this.Title = title;
			this.CreateHandlers();
		}

		private void CreateHandlers()
		{
			// The key is set only when ForTypeName is already known, so the constructors that take
			// a type assign it before calling here; "Customer" gives "editobjectCustomer".
			if (ForTypeName != null)
			{
				this.PersistWindowSizeKey = "editobject" + ForTypeName;
			}
			this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("EditObjectActionHandler");
			this.MvcActionHandler = new MvcActionHandler("EditObjectActionHandler", true);

		}
		#region With GetValueDelegate

		public EditObjectAction( Type forType, string name, string description, string title, GetValueDelegate getValue, SetValueDelegate setValue ) :
			this( forType, name, description, null, title, getValue, setValue )
		{
		}

		public EditObjectAction( Type forType, string name, string description, string category, string title, GetValueDelegate getValue, SetValueDelegate setValue ) :
			base( name, description, category )
		{
			// The getter is required, but setValue may be null, in which case SetValue does
			// nothing.
			if( getValue == null )
			{
				throw new ArgumentNullException( "getValue" );
			}
            ForType = forType;
            if (forType != null)
            {
                ForTypeName = forType.Name;
            }

			// value stays null in this constructor, so GetValue falls through to the getValue
			// delegate.
			this.setValue = setValue;
			this.getValue = getValue;

			this.Title = title;
			this.CreateHandlers();
		}

		#endregion With GetValueDelegate

		#region With Object

		public EditObjectAction( Type forType, string name, string description, string title, object value, SetValueDelegate beforeRegistration, SetValueDelegate setValue ) :
			this( forType, name, description, null, title, value, beforeRegistration, setValue )
		{
		}

		public EditObjectAction( Type forType, string name, string description, string category, string title, object value, SetValueDelegate setValue ) :
			this( forType, name, description, category, title, value, null, setValue )
		{
        }

		public EditObjectAction( Type forType, string name, string description, string category, string title, object value, SetValueDelegate beforeRegistration, SetValueDelegate setValue ) :
			base( name, description, category )
		{
			// A null value is rejected because GetValue would then call getValue, which these
			// constructors never set.
			if( value == null )
			{
				throw new ArgumentNullException( "value" );
			}

            ForType = forType;
			if (forType != null)
            {
                ForTypeName = forType.Name;
            }

			this.setValue = setValue;
			this.beforeRegistration = beforeRegistration;

			this.value = value;

			this.Title = title;
			this.CreateHandlers();
		}

		/// <summary>
		/// The description is passed as an empty string, and the edited object is ignored: saving
		/// just runs the SimpleDelegate.
		/// </summary>
		public EditObjectAction(Type forType, string name, string category, string title, object value, SimpleDelegate simple) :
			base(name, "", category)
        {
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
            ForType = forType;
            if (forType != null)
            {
                ForTypeName = forType.Name;
            }
            // SetSimpleValue replaces any caller-supplied setter, so a save only invokes _simple.
            this.setValue = new SetValueDelegate(SetSimpleValue);
            this.value = value;
            this._simple = simple;
			this.Title = title;
			this.CreateHandlers();
		}

		private void SetSimpleValue(AbstractUserContext usercontext, object obj)
		{
			// A null SimpleDelegate makes the save a no-op.
			if (_simple != null)
			{
                _simple.Invoke();
			}
		}

		#endregion With Object
		#endregion Constructors

		#region Methods

		#region Target Type

		[DataMember]
		public string ForTypeName { get; set; }

		/// <summary>
		/// ForType is not a DataMember, so only ForTypeName crosses the data contract.
		/// </summary>
		public Type ForType { get; set; }

		#endregion Target Type
		#region Core Methods

		public string GetContextID( AbstractUserContext userContext )
		{
			object obj = this.GetValue( userContext );

			return this.RegisterContextIDFromObject( obj );
		}

		protected virtual object GetValue( AbstractUserContext userContext )
		{
			object obj;
			// The fixed value takes priority, and the same instance is returned on every call.
			if( value != null )
			{
				obj = value;
				if( beforeRegistration != null )
				{
					beforeRegistration( userContext, obj );
				}
			}
			else
			{
				obj = getValue();
			}

			return obj;
		}

		protected string RegisterContextIDFromObject( object obj )
		{
			// The attempt is logged before the null check, so a null object still appears in the
			// log as "<NULL>".
			log.Debug( "registering reflection context provider for object {0}", obj ?? "<NULL>" );
			if( obj == null )
			{
				throw new LoggedException( "object cannot be null" );
			}

			IContextProvider provider = this.CreateContextProvider( obj );
			// OnContextEditCompleted casts the sender to ReflectionContextProvider, so an override
			// of CreateContextProvider must keep that type or also override the handler.
			provider.AfterEditComplete += OnContextEditCompleted;

			string contextId
				= ContextProviderRegistration.RegisterContext( provider );
			log.Debug( "reflection context provider registered with context id = {0}", contextId );

			return contextId;
		}

		protected virtual IContextProvider CreateContextProvider( object obj )
		{
			return new ReflectionContextProvider( obj );
		}

		#endregion Core Methods
		#region Event Handlers

		protected virtual void OnContextEditCompleted( IContextProvider sender, ContextProviderEditCompleteEventArgs args )
		{
			// The invalid reasons are read even for results other than Saved, where they are not
			// used.
			ValidationIssue[] reasons = sender.GetInvalidReasons();

			if( args.Result == EditCompleteType.Saved )
			{
				// A null or empty reasons array counts as valid; only a Fatal level issue blocks
				// the setter.
				if( reasons == null || reasons.All( issue => issue.Level != BreakLevel.Fatal ) )
				{
					// The current user context is fetched at save time rather than reusing the
					// context passed to GetContextID.
					SetValue( UserContextHolder.GetCurrent(), ((ReflectionContextProvider)sender).Target );
				}
			}
		}

		protected virtual void SetValue( AbstractUserContext userContext, object value )
		{
			// A null setter makes saving a no-op.
			if(setValue != null) setValue(userContext, value);
		}

		#endregion

		/// <summary>
		/// The editor's minimum width and height default to 0 unless they are set.
		/// </summary>
		[DataMember]
		public int MinEditorWidth { get; set; }

		[DataMember]
		public int MinEditorHeight { get; set; }

		#region Fields
		/// <summary>
		/// A single static logger is shared by all instances of this action.
		/// </summary>
		static Log log = new Log( "Service Layer" );
		#endregion Fields
		#endregion Methods
	}
}
