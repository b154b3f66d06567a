namespace GarsaLia.Models
{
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
}
