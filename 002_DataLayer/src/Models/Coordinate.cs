/*
 * Stores one box as two points, with the canvas and box sizes it was measured against and the page
 * it sits on.
 */
namespace GarsaLia.Models
{
    /// <summary>
    /// A placeholder's box on a police template or on a cover template.
    /// </summary>
    public class Coordinate
    {
        public Guid Id { get; set; }
        /// <summary>
        /// Both template keys are nullable. GetCoordinatesForTemplate selects by PoliceTemplateId,
        /// so a row with only CoverTemplateId set never appears there.
        /// </summary>
        public Guid? PoliceTemplateId { get; set; }
        public Guid? CoverTemplateId { get; set; }
        public Guid PlaceHolderId { get; set; }
        public PlaceHolder PlaceHolder { get; set; }
        public double X1 { get; set; }
        public double Y1 { get; set; }
        public double X2 { get; set; }
        public double Y2 { get; set; }
        public double CanvasWidth { get; set; }
        public double CanvasHeight { get; set; }
        public double BoxWidth { get; set; }
        public double BoxHeight { get; set; }
        public int PageNo { get; set; }
    }
}
