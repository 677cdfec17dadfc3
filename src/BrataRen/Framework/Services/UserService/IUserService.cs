/*
 * Contract for the player's user id and advertising identifier.
 */
namespace BrataRen.Framework.Services.UserService
{
    public interface IUserService
    {
        string GetUserID();
        string GetIDFA();
    }
}
