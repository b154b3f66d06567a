using GarsaLia.Models.PrmsPrmsDbContext;
using Microsoft.EntityFrameworkCore;
using GarsaLia.Models;
using DataLayer.Dtos.UserDto;
using DataLayer.Dtos.AdminDtos.DashboardDto;
using DataLayer.EmailConfigurations;
using DataLayer.Utils;
using DataLayer.Utils.ObjectStorage;
using DataLayer.Dtos.Templates;
using Newtonsoft.Json;
using DataLayer.Dtos.AdminDtos.SubscribersDto;
using MimeKit;
using DataLayer.Dtos.Dashboard;
using Microsoft.IdentityModel.Tokens;

namespace DataLayer.Repository.AdminRepo.AdminDashboardRepo
{
    public partial class AdminDashboardRepository : IAdminDashboardRepository
    {
        private readonly PrmsDbContext _context;
        private readonly IEmailServices _emailServices;
        private readonly IObjectStorageService _objectStorageService;
       
        public AdminDashboardRepository(
            PrmsDbContext context,
            IEmailServices emailServices,
            IObjectStorageService objectStorageService
            
        )
        {
            _context = context;
            _emailServices = emailServices;
            _objectStorageService = objectStorageService;
        }

        public async Task<ResponseType> DashboardStats(string? type = null, DateTime? from = null, DateTime? to = null, Guid? organization = null)
        {
            try
            {
                var response = await GetDashboardStats(type, from, to, organization);
                return new ResponseType()
                {
                    StatusCode = 200,
                    Title = "Data found.",
                    Data = response
                };
            }
            catch (Exception ex)
            {
                // The exception message becomes the response title.
                return new ResponseType()
                {
                    StatusCode = 500,
                    Title = $"{ex.Message}"
                };
            }
        }

        public async Task<ViewDashboardStats> GetDashboardStats(string? type = null, DateTime? from = null, DateTime? to = null, Guid? organization = null)
        {
            try
            {
                ViewDashboardStats adminDashboardStats = new ViewDashboardStats();
                // This call replaces the fresh instance, so it must run before the lines below
                // fill in the other sections, or their values would be lost.
                adminDashboardStats = GetSubscriberCountStats(type, from, to);
                adminDashboardStats.subscriberStats = GetSubscriberStats(type, from, to);
                adminDashboardStats.countryStats = GetCountryStats(type, from, to);
                adminDashboardStats.revenueStats = GetRevenueStats(type, from, to);
                adminDashboardStats.Organizations = await GetAllOrganizations();
                adminDashboardStats.DashboardDataCounts = GetFilesCountStats(type, from, to, organization);
                return adminDashboardStats;
            }
            catch (Exception)
            {
                // Any exception yields an empty stats object, so DashboardStats still answers 200
                // with empty data.
                return new ViewDashboardStats();
            }
        }
        
        public async Task<GlobalDashboardDto> DownloadFileCountsCsv(string type, DateTime? from, DateTime? to, Guid? organizationId)
        {
            return GetFilesCountStats(type, from, to, organizationId); 
        }

        public async Task<List<FirmDto>> GetAllOrganizations()
        {
            var result = new List<FirmDto>();
            // Only users whose role is named "organization" are listed; users without a role are
            // left out.
            var organizations = await _context.Users.Where(x => x.userRole != null && x.userRole.Name == "organization").OrderBy(x => x.FirmName).ToListAsync();
            foreach (var organization in organizations)
            {
                var firmDto = new FirmDto()
                {
                    Id = organization.Id,
                    Label = organization.FirmName,
                    Status = organization.Status.ToString()
                };
                // The latest payment is picked by CreatedAt. An EndDate already past marks the
                // firm as expired. With no payments, FirstOrDefault gives null, the lifted
                // comparison is false, and the stored Status stays.
                if(organization.payments != null && (organization.payments.OrderByDescending(c => c.CreatedAt).FirstOrDefault()?.EndDate < DateTime.UtcNow))
                {
                    firmDto.Status = "Expired";
                }
                // A latest EndDate still ahead of now marks the firm as renewed. An EndDate
                // exactly equal to now matches neither check and keeps the stored Status.
                if (organization.payments != null && (organization.payments.Count >= 1 && organization.payments.OrderByDescending(x => x.CreatedAt).FirstOrDefault()!.EndDate > DateTime.UtcNow))
                {
                    firmDto.Status = "Renewed";
                }
                result.Add(firmDto);
            }
            return result.OrderBy(d => d.Label).ToList();
        }



    }
}
