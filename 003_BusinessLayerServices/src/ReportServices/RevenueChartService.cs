using DataLayer.Dtos.AdminDtos.DashboardDto;
using ScottPlot;
using ScottPlot.Plottables;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BusinessLayer.Services.ReportServices
{
    /// <summary>
    /// Plots actual and expected revenue as two lines over the same month positions, returned as an
    /// 800x400 PNG.
    /// </summary>
    public class RevenueChartService
    {
        /// <summary>
        /// Generates a chart image that visualizes monthly actual and expected revenue.
        /// </summary>
        /// <remarks>The generated chart displays actual revenue as a solid blue line and expected
        /// revenue as a dashed orange line. The Y-axis is automatically scaled to accommodate the maximum value across
        /// all displayed months. The returned image dimensions are fixed.</remarks>
        /// <param name="revenueData">A list of monthly revenue statistics, each holding the month label and its actual and
        /// expected revenue.</param>
        /// <returns>A byte array representing the PNG image of the generated revenue chart.</returns>
        public byte[] GenerateRevenueChart(List<ViewRevenueStats> revenueData)
        {
            // Create new plot
            Plot plot = new Plot();
            // Prepare data
            double[] actualRevenues = revenueData.Select(x => (double)x.ActualRevenue).ToArray();
            double[] expectedRevenues = revenueData.Select(x => (double)x.ExpectedRevenue).ToArray();
            // Entry i in each array comes from the same item, so both lines and the month labels
            // stay aligned by index.
            string[] months = revenueData.Select(x => x.Month).ToArray();

            // Create x-axis positions (0, 1, 2, ...)
            double[] positions = Enumerable.Range(0, months.Length).Select(x => (double)x).ToArray();

            // Add lines with better styling
            var actualLine = plot.Add.Scatter(positions, actualRevenues);
            var expectedLine = plot.Add.Scatter(positions, expectedRevenues);

            // Improved styling
            actualLine.LegendText = "Actual Revenue";
            actualLine.Color = Colors.Blue;
            actualLine.LineWidth = 2;
            // A marker size of 0 draws lines only, without points at each month.
            actualLine.MarkerSize = 0;
            actualLine.LinePattern = LinePattern.Solid;

            expectedLine.LegendText = "Expected Revenue";
            expectedLine.Color = Colors.Orange;
            expectedLine.LineWidth = 2;
            expectedLine.MarkerSize = 0;
            expectedLine.LinePattern = LinePattern.Dashed;

            // Customize chart appearance
            plot.Axes.Title.Label.Text = "Monthly Revenue Comparison";
            plot.Axes.Left.Label.Text = "Revenue (USD)";
            plot.Axes.Bottom.Label.Text = "Month"; // Set the x-axis to show all months
            plot.Axes.Bottom.TickGenerator = new ScottPlot.TickGenerators.NumericManual(
                positions.Zip(months, (pos, month) => new Tick(pos, month)).ToArray());

            // Set proper bounds for x-axis
            plot.Axes.Bottom.Min = -0.5;
            // The half-unit padding on both sides keeps the first and last month away from the
            // plot edges. For example, 12 months gives a range of -0.5 to 11.5.
            plot.Axes.Bottom.Max = positions.Length - 0.5;

            // Set Y-axis from 0 to max value
            plot.Axes.Left.Min = 0;
            // The top is 10% above the larger of the two series maxima. For example, a maximum of
            // 5000 sets the top to 5500. An empty list makes Max throw InvalidOperationException.
            // If all revenues are 0, the top is also 0.
            plot.Axes.Left.Max = Math.Max(
                actualRevenues.Max(),
                expectedRevenues.Max()
            ) * 1.1; // Add 10% padding at top

            plot.ShowLegend(Alignment.UpperRight);
            // Save as PNG with larger dimensions for better quality
            return plot.GetImageBytes(800, 400, ImageFormat.Png);
        }
    }
}
