using System;
using Decisions.OAuth;

namespace TorveNor.Design.Properties.Attributes
{
    /// <summary>
    /// Single OAuth token picker rooted at the OAuth tokens folder, for string properties and
    /// parameters holding a token id; it can be chosen at runtime.
    /// </summary>
    [RuntimeSelectablePropertyEditor]
    public class TokenPickerAttribute :
        EntityPickerEditorAttribute, IRuntimeSelectablePropertyEditor
    {
        public TokenPickerAttribute()
            : base(new String[] { typeof(OAuthToken).FullName }, OAuthConstants.OAUTH_TOKENS_FOLDER, "Pick Token")
        {

        }

        public Type[] GetForTypes()
        {
            return new Type[] { typeof(string) };
        }
    }
}
