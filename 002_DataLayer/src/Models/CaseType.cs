/*
 * A named category of case; PrmsDbContext seeds four of them.
 */
namespace GarsaLia.Models
{
    public class CaseType
    {
        public Guid Id { get; set; }
        public string Name { get; set; } = "";
    }
}
