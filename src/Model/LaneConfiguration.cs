namespace RalleLor.DataSynchronization.Model
{
    /// <summary>
    /// Lane configuration record; Logic.cs names it through the ConfigModel alias only.
    /// </summary>
    public class LaneConfiguration
    {
    }
}
