/*
 * Report kinds, numbered from 0 by default, with All first.
 */
namespace DataLayer.Enums
{
    public enum ReportTypes
    {
        All,
        Firm,
        Stats,
        Subscriber,
        User,
        Users,
        Revenue
    }
}
