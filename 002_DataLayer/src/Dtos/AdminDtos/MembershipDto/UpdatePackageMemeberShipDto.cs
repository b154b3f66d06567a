using System.ComponentModel.DataAnnotations;

namespace DataLayer.Dtos.AdminDtos.MembershipDto
{
    public class UpdatePackageMemeberShipDto
    {
        [Required]
        public Guid Id { get; set; }
        [Required]
        public string Name { get; set; } = "";
        public decimal Price { get; set; }
        public int Days { get; set; }
        public string Description { get; set; } = "";
    }
}
