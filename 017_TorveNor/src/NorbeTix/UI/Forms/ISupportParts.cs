namespace NorbeTix.UI.Forms
{
    /// <summary>
    /// A form component made of named parts (for example the pages of a tab container) that form
    /// rules can show, hide, enable and disable one by one. Part names are the component name,
    /// an underscore and the part name.
    /// </summary>
    public interface ISupportParts
    {
        string[] GetParts(bool cleanName = false);

        string GetPartIdByName(string componentName, bool cleanName = false);

        bool GetPartVisible(string componentName, bool cleanName = false);

        void SetPartVisible(string componentName, bool isVisible, bool cleanName = false);

        bool GetPartEnable(string componentName, bool cleanName = false);

        void SetPartEnable(string componentName, bool isEnable, bool cleanName = false);
    }
}
