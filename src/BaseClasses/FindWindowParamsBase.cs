namespace ELVONIX.BaseClasses
{
    /// <summary>
    /// Parameters handed to a find window; IFindBox.GetFindParams returns it.
    /// </summary>
    public class FindWindowParamsBase
    {
    }
}
