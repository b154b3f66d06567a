namespace GarsaLia.Configurations
{
    public enum CaseVerificationStatuses
    {
        Verified,
        UnVerified
    }
}
