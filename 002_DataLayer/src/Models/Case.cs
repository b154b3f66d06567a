/*
 * One case cut from an uploaded report: its client and number, pages, file paths, extracted values
 * as JSON, and its verification, qualification and processing state. It belongs to one Report
 * through ReportId. It may carry a case type, log entries, marketing inserts and passenger copies,
 * and those collections start empty so they can be added to without a null check.
 */
using DataLayer;
using DataLayer.Configurations;
using GarsaLia.Configurations;

namespace GarsaLia.Models
{
    public class Case
    {
        public Guid Id { get; set; }
        public Guid ReportId { get; set; }
        public Report Report { get; set; }
        public string? ClientName { get; set; }
        public string? CaseNo { get; set; }
        public string? Pages { get; set; }
        /// <summary>
        /// JSON text. The defaults "{}" and "[]" keep a new row parseable as an empty object and an
        /// empty array.
        /// </summary>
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
        /// <summary>
        /// True from construction. UploadReport sets it to false for cases that arrive already
        /// extracted.
        /// </summary>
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
}
