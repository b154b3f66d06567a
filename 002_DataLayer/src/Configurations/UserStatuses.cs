namespace GarsaLia.Configurations
{
    public enum UserStatuses
    {
        Active,
        Blocked,
        Approved,
        DeActive
    }
}
