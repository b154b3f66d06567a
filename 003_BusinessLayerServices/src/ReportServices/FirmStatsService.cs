using DataLayer.Dtos.AdminDtos.DashboardDto;
using ScottPlot;
using ScottPlot.Palettes;
using System.Collections.Generic;

namespace BusinessLayer.Services.ReportServices
{
    /// <summary>
    /// Draws one group of four bars per subscriber and returns the chart as a 400x300 PNG.
    /// </summary>
    public class FirmStatsService
    {
        /// <summary>
        /// Generates a byte array containing a chart image that visualizes subscriber statistics, including counts of
        /// Police Reports, Court/Police reports (cover templates), Marketing Library items, and Finalized Documents for
        /// each subscriber.
        /// </summary>
        /// <param name="subscribersData">A list of subscriber statistics to be visualized in the chart. Each item represents a subscriber's counts for
        /// various report types.</param>
        /// <returns>A byte array representing the image of the generated chart bars.</returns>
        public byte[] GenerateFirmStatsChart(List<ViewSubscriberStats> subscribersData)
        {
            // Create new plot
            Plot myPlot = new Plot();
            // The same palette indices 0 to 3 are used for the bars and the manual legend entries,
            // so each legend swatch matches its bar series.
            Category10 palette = new();
            // Prepare data for each subscriber: PoliceReports, CourtPoliceReports, MarketingLibrary, ReportsFinalized
            List<Bar> bars = new List<Bar>();
            // Only one tick per subscriber is created, placed under the second bar of the group,
            // so the name labels the group rather than a single bar.
            List<Tick> ticks = new List<Tick>();
            int index = 0;
            // An empty list still renders a PNG, with no bars and no tick labels.
            foreach (var subscriber in subscribersData)
            {
                // Calculate positions for the 4 bars for each subscriber
                int barGroupPosition = index * 5;
                // First bar: Police Reports
                bars.Add(new Bar()
                {
                    Position = barGroupPosition,
                    Value = subscriber.PoliceTemplateCount,
                    FillColor = palette.GetColor(0)
                });
                // Second bar: Court/Police Reports
                bars.Add(new Bar()
                {
                    Position = barGroupPosition + 1,
                    Value = subscriber.CoverTemplateCount,
                    FillColor = palette.GetColor(1)
                });
                // Tick for the second bar
                ticks.Add(new Tick(barGroupPosition + 1, subscriber.FirstName + " " + subscriber.LastName));
                // Third bar: Marketing Library
                bars.Add(new Bar()
                {
                    Position = barGroupPosition + 2,
                    Value = subscriber.MarketingLibraryCount,
                    FillColor = palette.GetColor(2)
                });
                // Fourth bar: Reports Finalized
                bars.Add(new Bar()
                {
                    Position = barGroupPosition + 3,
                    Value = subscriber.FinalizedDocumentsCount,
                    FillColor = palette.GetColor(3)
                });
                index++;
            }
            // Add bars to the plot
            myPlot.Add.Bars(bars);
            myPlot.Legend.IsVisible = true;
            myPlot.Legend.Alignment = Alignment.LowerLeft;
            myPlot.Legend.Orientation = ScottPlot.Orientation.Horizontal;
            
            // The bars carry no label text, so the legend is built by hand; the label order must
            // follow palette indices 0 to 3 as used above.
            myPlot.Legend.ManualItems.Add(new LegendItem() { LabelText = "Police Report", FillColor = palette.GetColor(0) }); 
            myPlot.Legend.ManualItems.Add(new LegendItem() { LabelText = "Cover Template", FillColor = palette.GetColor(1) }); 
            myPlot.Legend.ManualItems.Add(new LegendItem() { LabelText = "MKT Library", FillColor = palette.GetColor(2) }); 
            myPlot.Legend.ManualItems.Add(new LegendItem() { LabelText = "Finalized Cases", FillColor = palette.GetColor(3) }); 
            
            // Customize the axis
            myPlot.Axes.Bottom.TickGenerator = new ScottPlot.TickGenerators.NumericManual(ticks.ToArray()); // Show subscriber names on x-axis
            // Zero-length tick marks leave the name labels on the axis without marker lines.
            myPlot.Axes.Bottom.MajorTickStyle.Length = 0f; // Turn off tick marks on x-axis
            myPlot.HideGrid();
            // The top margin of 0.07 keeps the tallest bar from touching the plot edge; the bottom
            // margin of 0 keeps bars starting at the axis.
            myPlot.Axes.Margins(0.05, 0.05, 0, 0.07); // Add some padding beside and above bars
            // Save as PNG
            return myPlot.GetImageBytes(400, 300, ImageFormat.Png);
        }
    }
}
