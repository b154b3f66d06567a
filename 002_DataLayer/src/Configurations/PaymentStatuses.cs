namespace GarsaLia.Configurations
{
    public enum PaymentStatuses
    {
        Paid,
        UnPaid
    }
}
