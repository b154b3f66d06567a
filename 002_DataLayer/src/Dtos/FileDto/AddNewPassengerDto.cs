using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json.Linq;

namespace DataLayer.Dtos.FileDto
{
    /// <summary>
    /// A passenger is a JSON object with at least "Name", kept in the case's ExtraData list.
    /// </summary>
    public class AddNewPassengerDto
    {
        [Required]
        public Guid CaseId { get; set; }
        [Required]
        public JObject Passenger { get; set; }
    }
}
