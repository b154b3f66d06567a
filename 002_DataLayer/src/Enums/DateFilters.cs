/*
 * Named date ranges for filtering. Numbering starts at 1, so Today is 1 and LastYear is 10.
 */
namespace DataLayer.Enums
{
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
