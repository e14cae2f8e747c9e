namespace barberbooking.Data
{
    /// <summary>
    /// Platform service (DependencyService): opens the app's local SQLite database.
    /// </summary>
    public interface ISQLite
    {
        SQLite.SQLiteConnection GetConnection();
    }
}
