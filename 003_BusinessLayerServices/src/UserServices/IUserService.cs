/*
 * Declares an empty user service contract; it has no members.
 */
namespace BusinessLayer.Services.UserServices
{
    public interface IUserService
    {
    }
}
