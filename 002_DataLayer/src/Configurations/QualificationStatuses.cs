namespace GarsaLia.Configurations
{
    public enum QualificationStatuses
    {
        Qualified,
        UnQualified,
        StandBy
    }
}
