namespace GarsaLia.Models
{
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
