using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json.Linq;

namespace DataLayer.Dtos.CaseDtos
{
    public class AddMannualCaseDto
    {
        [Required]
        public Guid reportId { get; set; }
        [Range(1, int.MaxValue)]
        public int StartPage { get; set; }
        [Range(1, int.MaxValue)]
        public int EndPage { get; set; }
        [Required]
        public JObject caseData { get; set; }
    }
}
