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

    public enum DateFilters
    {
        Today = 1,
        Yesterday,
        CurrentWeek,
        CurrentMonth,
        CurrentQuarter,
        CurrentYear,
        LastWeek,
        LastMonth,
        LastQuarter,
        LastYear
    }
}
