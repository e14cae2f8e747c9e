using System.IO;
using barberbooking.Data;
using SQLite;
using Xamarin.Forms;

[assembly: Dependency(typeof(barberbooking.Droid.SQLiteAndroid))]
namespace barberbooking.Droid
{
    /// <summary>
    /// Opens the app's database in the app's own data folder.
    /// </summary>
    public class SQLiteAndroid : ISQLite
    {
        public SQLiteConnection GetConnection()
        {
            string path = Path.Combine(Android.App.Application.Context.FilesDir.AbsolutePath, "barberbooking.db3");
            return new SQLiteConnection(path);
        }
    }
}
