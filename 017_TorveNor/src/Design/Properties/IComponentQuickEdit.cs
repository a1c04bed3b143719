namespace TorveNor.Design.Properties
{
    /// <summary>
    /// A form component whose main value can be typed straight on the designer surface.
    /// </summary>
    public interface IComponentQuickEdit
    {
        /// <summary>
        /// The hint shown in the quick edit box while it is empty.
        /// </summary>
        string EditorWatermark { get; }

        /// <summary>
        /// Whether a label can be generated for the component from its quick edit value.
        /// </summary>
        bool CanGenerateLabel { get; }

        void SetQuickEditValue(string value);
    }
}
