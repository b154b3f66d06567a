namespace GarsaLia.Configurations
{
    public enum UserStatuses
    {
        Active,
        Blocked,
        Approved,
        DeActive
    }

    public enum PaymentStatuses
    {
        Paid,
        UnPaid
    }

    public enum QualificationStatuses
    {
        Qualified,
        UnQualified,
        StandBy
    }

    public enum CaseVerificationStatuses
    {
        Verified,
        UnVerified
    }
}

namespace DataLayer
{
    public enum CaseStatuses
    {
        Pending,
        Finalized
    }
}

namespace DataLayer.Configurations
{
    public enum CaseExtractionMethod
    {
        Automatic,
        Manual
    }
}
