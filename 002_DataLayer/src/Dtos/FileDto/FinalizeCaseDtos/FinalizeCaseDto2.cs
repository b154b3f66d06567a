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
