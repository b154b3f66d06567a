/*
 * A named part of the app that a Permission can grant.
 */
namespace GarsaLia.Models
{
    public class AppService
    {
        public Guid Id { get; set; }
        public string Name { get; set; } = "";
    }
}
