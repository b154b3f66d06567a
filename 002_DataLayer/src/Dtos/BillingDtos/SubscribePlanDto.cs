using System.ComponentModel.DataAnnotations;

namespace DataLayer.Dtos.BillingDtos
{
    public class SubscribePlanDto
    {
        [Required]
        public Guid PackageId { get; set; }
    }
}
