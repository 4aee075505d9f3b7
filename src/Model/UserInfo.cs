namespace RalleLor.DataSynchronization.Model
{
    /// <summary>
    /// User record; Logic.cs names it through the UsersModel alias only.
    /// </summary>
    public class UserInfo
    {
    }
}
