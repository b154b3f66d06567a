using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json.Linq;

namespace DataLayer.Dtos.FileDto
{
    public class UpdatePassengerDto
    {
        public int Index { get; set; }
        [Required]
        public JObject Passenger { get; set; }
    }
}
