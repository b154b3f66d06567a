/*
 * Receives a user repository through its constructor and keeps it in a read-only field; the class
 * defines no other members.
 */
using DataLayer.Repository.UserRepo;
using DataLayer.Utils;
using DataLayer.Dtos.UserDto;
using GarsaLia.Models;



namespace BusinessLayer.Services.UserServices
{
    public class UserService : IUserService
    {
        private readonly IUserRepository _userRepo;

        public UserService(IUserRepository userRepo)
        {
            _userRepo = userRepo;
        }
    }
}
