namespace GarsaLia.Models
{
    /// <summary>
    /// The account kind the token carries as its role: admin, adminstaff, organization or staff.
    /// </summary>
    public class SystemRole
    {
        public Guid Id { get; set; }
        public string Name { get; set; } = "";
    }
}
