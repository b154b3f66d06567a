namespace GarsaLia.Models
{
    public class PoliceTemplate
    {
        public Guid Id { get; set; }
        public Guid UserId { get; set; }
        public string Name { get; set; } = "";
        public string FileName { get; set; } = "";
        public string FilePath { get; set; } = "";
        public string LogoPath { get; set; } = "";
        public Guid? CreatedById { get; set; }
        public User? CreatedBy { get; set; }
        public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
        public ICollection<Report> Reports { get; set; } = new List<Report>();
    }

    public class CoverTemplate
    {
        public Guid Id { get; set; }
        public Guid UserId { get; set; }
        public string Name { get; set; } = "";
        public string FileName { get; set; } = "";
        public string FilePath { get; set; } = "";
        public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    }

    public class MarketingLibrary
    {
        public Guid Id { get; set; }
        public Guid UserId { get; set; }
        public string Name { get; set; } = "";
        public string FileName { get; set; } = "";
        public string FilePath { get; set; } = "";
        public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    }

    public class PlaceHolder
    {
        public Guid Id { get; set; }
        public string Name { get; set; } = "";
        public Guid UserId { get; set; }
        public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
        public ICollection<Coordinate> Coordinates { get; set; } = new List<Coordinate>();
    }

    /// <summary>
    /// A placeholder's box on a police template or on a cover template.
    /// </summary>
    public class Coordinate
    {
        public Guid Id { get; set; }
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
