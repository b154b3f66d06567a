/*
 * A named field a user defines and places on templates, with one Coordinates box for each
 * placement.
 */
namespace GarsaLia.Models
{
    public class PlaceHolder
    {
        public Guid Id { get; set; }
        public string Name { get; set; } = "";
        public Guid UserId { get; set; }
        public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
        public ICollection<Coordinate> Coordinates { get; set; } = new List<Coordinate>();
    }
}
