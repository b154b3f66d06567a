using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Http;

namespace DataLayer.Dtos.BillingDtos
{
    public class SubscribePlanDto
    {
        [Required]
        public Guid PackageId { get; set; }
    }
}

namespace DataLayer.Dtos.CoverTemplateDto
{
    public class CreateCoverTemplateDto
    {
        [Required]
        public IFormFile CoverTemplate { get; set; }
        [Required]
        public string Name { get; set; } = "";
    }

    public class CoverLetterViewDto
    {
        [Required]
        public Guid CoverTemplateId { get; set; }
        [Required]
        public Guid CaseId { get; set; }
    }
}

namespace DataLayer.Dtos.CoverTemplateDto.UpdateCoverTemplateDtos
{
    public class UpdateCoverTemplateDto
    {
        public Guid CoverTemplateId { get; set; }
        public List<DataLayer.Dtos.PoliceTemplateDto.UpdatePoliceTemplateDto.UpdateCoordinatesDto> updateCoordinatesDtos { get; set; } = new();
    }
}

namespace DataLayer.Dtos.DownloadDtos
{
    public class DownloadPoliceReportDto
    {
        public List<Guid> ReportIds { get; set; } = new();
    }

    public class DownloadCoverLetterDto
    {
        public List<Guid> CaseIds { get; set; } = new();
    }
}

namespace DataLayer.Dtos.MarketingLibraryDto
{
    public class CreateMarketingLibraryDto
    {
        [Required]
        public IFormFile MarketingLibraryTemplate { get; set; }
        [Required]
        public string Name { get; set; } = "";
    }
}

namespace DataLayer.Dtos.PlaceHolderDto
{
    public class CreatePlaceHolderDto
    {
        [Required]
        public string Name { get; set; } = "";
    }

    public class UpdatePlaceHolderDto
    {
        [Required]
        public Guid Id { get; set; }
        [Required]
        public string Name { get; set; } = "";
    }
}

namespace DataLayer.Dtos.TestFileDto
{
    public class TestFileDto
    {
        [Required]
        public string FileName { get; set; } = "";
        [Required]
        public IFormFile File { get; set; }
    }
}
