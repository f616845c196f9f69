/*
 * One user record, with all six properties, Userid included, held as strings.
 */
namespace AlsaTia.Models
{
    public class Users
    {
        public string Userid { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string MobileNo { get; set; }
        public string RoleType { get; set; }
        public string Status { get; set; }
    }
}
