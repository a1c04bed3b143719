/*
 * Action handler for the WebForm action type that carries a class name, a window size, chrome and
 * virtual-window flags, and a URL.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using TorveNor.Data.DataTypes;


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
		/// Leaves size and flags at their defaults; only the longer constructor sets them, and no
		/// constructor sets Url.
		/// </summary>
		public WebFormActionHandler(string className)
		{
			this.className = className;
		}
		
		public WebFormActionHandler(UISize size, bool showChrome, bool virtualWindow, string className):this(className)
		{			
			this.size = size;
			this.showChrome = showChrome;
			this.virtualWindow = virtualWindow;
		}

		[DataMember]
		public UISize Size{ get { return size; } set { size = value; } }

		[DataMember]
		public bool ShowChrome{ get { return showChrome; } set { showChrome = value; } }

		[DataMember]
		public bool VirtualWindow{ get { return virtualWindow; } set { virtualWindow = value; } }

		[DataMember]
		public string Url{ get { return url; } set {url = value; } }

		[DataMember]
		public string ClassName { get { return className; } set { className = value; } }

		public override EntityActionType ActionType
		{ get { return EntityActionType.WebForm; } }


		/// <summary>
		/// Equal when ClassName, ShowChrome, Size, Url and VirtualWindow all match; Size is
		/// compared through its own Equals.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;
			
			if(!(obj is WebFormActionHandler))
				return false;

			WebFormActionHandler other = (WebFormActionHandler)obj; 
			return (other.ClassName == ClassName && other.ShowChrome == ShowChrome && other.Size.Equals(Size) && other.Url == Url && other.VirtualWindow == VirtualWindow);
		}

		/// <summary>
		/// Hashes ClassName only; equal handlers share a ClassName, so the hash stays consistent
		/// with Equals.
		/// </summary>
		public override int GetHashCode()
		{
			return (ClassName ?? "").GetHashCode();
		}
	}
}
