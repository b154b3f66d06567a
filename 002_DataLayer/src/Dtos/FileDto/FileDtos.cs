using System.ComponentModel.DataAnnotations;
using GarsaLia.Configurations;
using Newtonsoft.Json.Linq;

namespace DataLayer.Dtos.FileDto
{
    public class UpdateQualificationDto
    {
        [Required]
        public QualificationStatuses Status { get; set; }
        public string Message { get; set; } = "";
    }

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

    public class UpdatePassengerDto
    {
        public int Index { get; set; }
        [Required]
        public JObject Passenger { get; set; }
    }

    public class RemovePassengerDto
    {
        public int Index { get; set; }
    }

    public class UpdateCaseTypeDto
    {
        [Required]
        public Guid CaseTypeId { get; set; }
    }
}

namespace DataLayer.Dtos.FileDto.FinalizeBulkDtos
{
    /// <summary>
    /// One item of a bulk finalize: the "report" (with the qualification of the cases to take),
    /// a "covertemplate" or a "marketinglibrary", in its place.
    /// </summary>
    public class FinalizeBulkDto2
    {
        public string type { get; set; }
        public Guid Id { get; set; }
        public string qualificationType { get; set; }
        public int sequence { get; set; }
    }
}

namespace DataLayer.Dtos.FileDto.FinalizeCaseDtos
{
    /// <summary>
    /// One item of a case finalize: the "case", a "covertemplate" or a "marketinglibrary".
    /// </summary>
    public class FinalizeCaseDto2
    {
        public string type { get; set; }
        public Guid Id { get; set; }
        public int sequence { get; set; }
    }
}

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
