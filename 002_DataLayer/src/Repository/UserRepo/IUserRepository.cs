/*
 * Declares a user repository contract that has no members.
 */
namespace DataLayer.Repository.UserRepo
{
    public interface IUserRepository
    {
    }
}
