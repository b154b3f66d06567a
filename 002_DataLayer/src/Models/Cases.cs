using DataLayer;
using DataLayer.Configurations;
using GarsaLia.Configurations;

namespace GarsaLia.Models
{
    public class Report
    {
        public Guid Id { get; set; }
        public string Name { get; set; } = "";
        public string FilePath { get; set; } = "";
        public DateTime ReportDate { get; set; }
        public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
        public Guid PoliceTemplateId { get; set; }
        public PoliceTemplate PoliceTemplate { get; set; }
        public bool IsDownloadable { get; set; }
        public int TotalCases { get; set; }
        public int TotalPages { get; set; }
        public int ExtractedManually { get; set; }
        public ICollection<Case> Cases { get; set; } = new List<Case>();
    }

    public class Case
    {
        public Guid Id { get; set; }
        public Guid ReportId { get; set; }
        public Report Report { get; set; }
        public string? ClientName { get; set; }
        public string? CaseNo { get; set; }
        public string? Pages { get; set; }
        public string ExtractedData { get; set; } = "{}";
        public string ExtraData { get; set; } = "[]";
        public string? FilePath { get; set; }
        public string? CaseName { get; set; }
        public string? FinalizedDocumentPath { get; set; }
        public string? CoverTempaltePath { get; set; }
        public CaseVerificationStatuses? VerificationStatus { get; set; }
        public QualificationStatuses? QualificationStatus { get; set; }
        public bool IsConverted { get; set; }
        public bool IsDownloadable { get; set; }
        public bool IsProcessing { get; set; } = true;
        public CaseStatuses Status { get; set; }
        public CaseExtractionMethod CaseExtractionMethod { get; set; }
        public Guid? CaseTypeId { get; set; }
        public CaseType? CaseType { get; set; }
        public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
        public DateTime? FinalizedAt { get; set; }
        public ICollection<CaseLog> CaseLogs { get; set; } = new List<CaseLog>();
        public ICollection<CaseMarketing> CaseMarketings { get; set; } = new List<CaseMarketing>();
        public ICollection<CasePassenger> Passengers { get; set; } = new List<CasePassenger>();
    }

    public class CaseType
    {
        public Guid Id { get; set; }
        public string Name { get; set; } = "";
    }

    public class CaseLog
    {
        public Guid Id { get; set; }
        public Guid CaseId { get; set; }
        public Guid UserId { get; set; }
        public string Status { get; set; } = "";
        public string Message { get; set; } = "";
        public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    }

    /// <summary>
    /// One cover template or marketing insert that went into a finalized case, in its place.
    /// </summary>
    public class CaseMarketing
    {
        public Guid Id { get; set; }
        public Guid CaseId { get; set; }
        public string Type { get; set; } = "";
        public Guid ItemId { get; set; }
        public int Sequence { get; set; }
    }

    /// <summary>
    /// A passenger's own finalized copy of a case.
    /// </summary>
    public class CasePassenger
    {
        public Guid Id { get; set; }
        public Guid CaseId { get; set; }
        public Case Case { get; set; }
        public string Name { get; set; } = "";
        public string FilePath { get; set; } = "";
        public string CoverTemplatePath { get; set; } = "";
        public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    }
}
