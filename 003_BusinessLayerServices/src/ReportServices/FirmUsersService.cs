using DataLayer.Dtos.AdminDtos.DashboardDto;
using ScottPlot;
using ScottPlot.Palettes;
using System.Collections.Generic;

namespace BusinessLayer.Services.ReportServices
{
    /// <summary>
    /// Renders one bar per country as a 400x300 PNG.
    /// </summary>
    public class FirmUsersService
    {
        /// <summary>
        /// Generates a bar chart image that visualizes the number of users per country.
        /// </summary>
        /// <param name="usersData">A list of user statistics grouped by country, where each item contains the country name and its corresponding
        /// user count. Cannot be null.</param>
        /// <returns>A byte array containing the generated bar chart image in PNG format.</returns>
        public byte[] GenerateFirmUsersChart(List<ViewCountryStats> usersData)
        {
            // Create new plot
            Plot plot = new Plot();
            Category10 palette = new();
            // Prepare data: bars for each country
            List<Bar> bars = new List<Bar>();
            List<Tick> ticks = new List<Tick>();
            // Bars sit at consecutive integer positions 0, 1, 2, and so on, and each country's
            // name tick uses that same position.
            int index = 0;
            foreach (var country in usersData)
            {
                // Every bar uses palette colour 0, so bars are told apart only by their tick
                // labels, which is why the legend is hidden.
                bars.Add(new Bar()
                {
                    Position = index,
                    Value = country.UserCount,
                    FillColor = palette.GetColor(0)
                });
                ticks.Add(new Tick(index, country.Country)); // Tick for country name
                index++;
            }
            // Add bars to the plot
            plot.Add.Bars(bars);
            plot.Legend.IsVisible = false;

            // Customize the axis
            plot.Axes.Bottom.TickGenerator = new ScottPlot.TickGenerators.NumericManual(ticks.ToArray()); // Show country names on x-axis
            plot.Axes.Bottom.MajorTickStyle.Length = 0f; // Turn off tick marks on x-axis
            plot.HideGrid();
            // Zero bottom margin keeps bars on the axis; 0.07 at the top leaves room above the
            // tallest bar.
            plot.Axes.Margins(0.05, 0.05, 0, 0.07); // Add some padding beside and above bars
            // Save as PNG
            return plot.GetImageBytes(400, 300, ImageFormat.Png);
        }
    }
}
