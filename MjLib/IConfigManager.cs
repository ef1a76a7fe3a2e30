namespace MjLib
{
    /// <summary>
    /// Keeps the string values of one window or grid layout under an id.
    /// </summary>
    public interface IConfigManager
    {
        string GetID();
        string GetValue(string _key, string _defaultValue);
        void SetValue(string _key, string _value);
    }
}
