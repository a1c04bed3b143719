namespace TorveNor.Design.Properties {
    public interface IDefaultValueProvider {
        /// <summary>
        /// In the instance that you do not want to just use a fixed default value--maybe you want to 
        /// treat the property differently based on what the value is at the current time--use this method
        /// to allow for more programmatic control.
        /// </summary>
        object GetDefaultValue(object currentValue);
    }
}
