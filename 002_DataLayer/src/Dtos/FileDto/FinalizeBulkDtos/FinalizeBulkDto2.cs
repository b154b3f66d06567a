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
