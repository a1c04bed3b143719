/*
 * Holds the settings for adding a favorite. The reference id, its id type and the reference kind
 * are hidden from editing, while the override name and favorite type appear in a "Favorite Setup"
 * group, in that order. GetFavoriteReturn copies these values into a FavoriteReturn.
 */
using System;
using System.Linq;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities.validation;
using TorveNor.Utilities.validation.Rules;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services;

namespace TorveNor.ServiceLayer.Actions
{
	public class EditFavoritesAction
	{
		private string overrideName;
		/// <summary>
		/// The reference id type is optional and stays null when omitted; every other argument is
		/// stored as given.
		/// </summary>
		public EditFavoritesAction(string overrideName, string referenceId, FavoriteReferenceType type, FavoriteType typeOfFavorite, string referenceIdType = null)
		{
			OverrideName = overrideName;
			this.referenceId = referenceId;
			Type = type;
			TypeOfFavorite = typeOfFavorite;
			ReferenceIdType = referenceIdType;
		}
		
		private string referenceId;
		[PropertyHidden]
		public string ReferenceId
		{
			get
			{
				return referenceId;
			}
			set
			{
				referenceId = value;
			}
		}


		private string referenceIdType;
		[PropertyHidden]
		public string ReferenceIdType
		{
			get
			{
				return referenceIdType;
			}
			set
			{
				referenceIdType = value;
			}
		}

		private FavoriteReferenceType type;
		[PropertyHidden]
		public FavoriteReferenceType Type
		{
			get
			{
				return type;
			}
			set
			{
				type = value;
			}
		}

		[PropertyClassification(new string[] { "Favorite Setup" }, 1)]
		[EmptyStringRule]
		public string OverrideName
		{
			get
			{
				return overrideName;
			}
			set
			{
				overrideName = value;
			}
		}

		private FavoriteType typeOfFavorite;
		[PropertyClassification(new string[] { "Favorite Setup" }, 2)]
		[EnumEditor(SelectStringEditorType.RadioList, true)]
		public FavoriteType TypeOfFavorite
		{
			get
			{
				return typeOfFavorite;
			}
			set
			{
				typeOfFavorite = value;
			}
		}

		/// <summary>
		/// Builds the FavoriteReturn from the populted properties for use with the Add Favorite action
		/// </summary>
		/// <returns>The FavoriteReturn for the given properties</returns>
		internal FavoriteReturn GetFavoriteReturn()
		{
			// The names cross over here: this object's TypeOfFavorite fills
			// FavoriteReturn.FavoriteType, and its Type, the reference kind, fills
			// FavoriteReturn.TypeOfFavorite.
			return new FavoriteReturn()
			{
				ReferenceId = ReferenceId,
				FavoriteType = TypeOfFavorite,
				Name = OverrideName,
				TypeOfFavorite = this.Type,
				ReferenceIdType = ReferenceIdType,
			};
		}
	}
}
