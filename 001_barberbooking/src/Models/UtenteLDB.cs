using SQLite;

namespace barberbooking.Models
{
    /// <summary>
    /// Local SQLite copy of the saved login, used for the automatic login at start.
    /// </summary>
    public class UtenteLDB
    {
        [PrimaryKey]
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
