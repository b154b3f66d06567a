namespace BusinessLayer.Services.AdminServices.AdminRoleServices
{
    /// <summary>
    /// Admins' roles are the same work as a firm's: the same service over the same repository.
    /// </summary>
    public class AdminRoleService : BusinessLayer.Services.RoleServices.RoleService, IAdminRoleService
    {
        public AdminRoleService(DataLayer.Repository.RoleRepo.IRoleRepository roleRepo) : base(roleRepo)
        {
        }
    }
}
