/*
 * Describes a web-form handler by its class name, window size, chrome and virtual-window flags,
 * and URL, all of them serialized. Equality compares all five values, but the hash uses only the
 * class name, so equal handlers always hash alike.
 */
using TorveNor.Data.DataTypes;
using System;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Actions.Handlers
{
	[DataContract]
	public class WebFormActionHandler : ActionHandler
	{
		private UISize size;
		private bool showChrome;
		private bool virtualWindow;
		private string url;
		private string className;

		/// <summary>
		/// Size, both flags and the URL keep their defaults.
		/// </summary>
		public WebFormActionHandler(string className)
		{
			this.className = className;
		}
		/// <summary>
		/// The last argument goes to the class name through the one-argument constructor; the URL
		/// is left null.
		/// </summary>
		public WebFormActionHandler(UISize size, bool showChrome, bool virtualWindow, string className) : this(className)
		{			
			this.size = size;
			this.showChrome = showChrome;
			this.virtualWindow = virtualWindow;
		}
		[DataMember]
		public UISize Size
		{
			get
			{
				return size;
			}
			set
			{
				size = value;
			}
		}
		[DataMember]
		public bool ShowChrome
		{
			get
			{
				return showChrome;
			}
			set
			{
				showChrome = value;
			}
		}
		[DataMember]
		public bool VirtualWindow
		{
			get
			{
				return virtualWindow;
			}
			set
			{
				virtualWindow = value;
			}
		}
		[DataMember]
		public string Url
		{
			get
			{
				return url;
			}
			set
			{
				url = value;
			}
		}

		[DataMember]
		public string ClassName
		{
			get
			{
				return className;
			}
			set
			{
				className = value;
			}
		}

		public override EntityActionType ActionType
		{
			get
			{
				return EntityActionType.WebForm;
			}
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;

			if (obj is WebFormActionHandler == false)
				return false;

			WebFormActionHandler handler = (WebFormActionHandler)obj;

			return handler.ClassName == this.ClassName 
				&& handler.ShowChrome == this.ShowChrome 
				&& handler.Size.Equals(this.Size) 
				&& handler.Url == Url
				&& handler.VirtualWindow == VirtualWindow;
		}

		public override int GetHashCode()
		{
			// Two handlers with the same class name but other differences share a hash yet are not
			// equal.
			return (this.ClassName == null) ? "".GetHashCode() : this.ClassName.GetHashCode();
		}
	}
}
