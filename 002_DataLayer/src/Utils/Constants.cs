/*
 * Holds a response title shared by report listings.
 */
namespace DataLayer.Utils
{
    public static class Constants
    {
        public const string ReportsFetchedSuccessfullyText = "Reports fetched successfully.";
    }
}
