namespace GarsaLia.Models
{
    /// <summary>
    /// A role an account makes for its staff; its permissions name the app services they reach.
    /// </summary>
    public class Role
    {
        public Guid Id { get; set; }
        public string Name { get; set; } = "";
        public Guid UserId { get; set; }
        public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
        public ICollection<Permission> Permissions { get; set; } = new List<Permission>();
    }
}
