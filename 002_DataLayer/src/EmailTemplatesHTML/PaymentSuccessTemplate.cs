/*
 * Returns one fixed HTML body confirming a received payment; it takes no input.
 */
namespace DataLayer.EmailTemplatesHTML
{
    public static class PaymentSuccessTemplate
    {
        public static string GetTemplate()
        {
            return "<html><body><h2>Payment successful</h2><p>Thank you, your payment has been received and your plan is active.</p></body></html>";
        }
    }
}
