namespace DataLayer
{
    public enum CaseStatuses
    {
        Pending,
        Finalized
    }
}
