namespace DataLayer.Configurations
{
    public enum CaseExtractionMethod
    {
        Automatic,
        Manual
    }
}
