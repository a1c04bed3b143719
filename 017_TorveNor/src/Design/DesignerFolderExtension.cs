/*
 * Obsolete extension entity for Folder that stores a colour, a thumbnail and an icon. Both images
 * are kept as serialized byte arrays in ORM fields and exposed through properties that serialize
 * on set and deserialize on get.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.Utilities;
using static TorveNor.Design.ConfigurationStorage.DataGraph;

namespace TorveNor.Design
{
	[Exportable(),Writable(),ORMEntity(),ExtensionForType(typeof(TorveNor.ServiceLayer.Services.Folder.Folder)),Obsolete]
	public class DesignerFolderExtension : AbstractEntityExtensionData
	{
		public DesignerFolderExtension(){ }
		public DesignerFolderExtension(string color, ImageInfo thumb, ImageInfo icon)
		{
			this.Color = color;
			this.Thumbnail = thumb;
			this.Icon = icon;
		}
		[ORMField(),WritableValue()]
		public string Color {get; set;}
		[ORMField(),WritableValue()]
		private byte[] thumbData = null;
		/// <summary>
		/// Each read runs the deserializer on the stored bytes, and any error yields a new
		/// ImageInfo instead of an exception. To persist a change, assign the whole value back.
		/// </summary>
		public ImageInfo Thumbnail
		{
			get
			{
				try
				{
					return ObjectGraphSerializer.Deserialize<ImageInfo>(thumbData, ReferenceUpdatePolicy.Inherit);
				}
				catch
				{
					return new ImageInfo();
				}
			}
			set
			{
				// Assigning null clears the stored bytes.
				if(value != null)
				{
					thumbData = ObjectGraphSerializer.Serialize(value);
				}
				else
					thumbData = null;
			}
		}
		[ORMField(),WritableValue()]
		private byte[] iconData = null;
		public ImageInfo Icon
		{
			get
			{
				try
				{
					return ObjectGraphSerializer.Deserialize<ImageInfo>(iconData, ReferenceUpdatePolicy.Inherit);
				}
				catch
				{
					return new ImageInfo();
				}
			}
			set
			{
				if(value != null)
					iconData = ObjectGraphSerializer.Serialize(value);
				else
					iconData = null;
			}
		}
		public override bool IsUserSettable => false;
	}
}
