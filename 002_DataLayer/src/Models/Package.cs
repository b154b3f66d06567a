/*
 * A plan sold for Price that lasts Days. Three are seeded, and subscriber grants look them up by
 * Name.
 */
namespace GarsaLia.Models
{
    public class Package
    {
        public Guid Id { get; set; }
        public string Name { get; set; } = "";
        public decimal Price { get; set; }
        public int Days { get; set; }
        public string Description { get; set; } = "";
    }
}
