/*
 * Stores the logged-in user's credentials, a review flag and chats. It splits them between
 * Application.Current.Properties and a SQLite connection obtained through DependencyService. On
 * UWP no connection is opened, so the credential methods touch only Properties there. On other
 * platforms Properties acts as a cache that is read first and kept in step with the single stored
 * UtenteLDB row.
 */
using barberbooking.Data;
using barberbooking.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace barberbooking.Services
{
    public class DBService
    {
        /// <summary>
        /// Stays null on UWP because the constructor skips creating it.
        /// </summary>
        readonly SQLite.SQLiteConnection dBConnection;

        public DBService()
        {
            if(Device.RuntimePlatform != Device.UWP)
            {
                dBConnection = DependencyService.Get<ISQLite>().GetConnection();
                // Creates or migrates each table at construction, so later Table<T>() queries find
                // it.
                dBConnection.CreateTable<UtenteLDB>(SQLite.CreateFlags.None);
                dBConnection.CreateTable<ChatLDB>(SQLite.CreateFlags.None);
                dBConnection.CreateTable<PrenotazioniLDB>(SQLite.CreateFlags.None);
            }
        }

        public UtenteLDB GetUtente()
        {
            // A cached username in Properties wins, and the database is not read.
            if(Application.Current.Properties.ContainsKey("username"))
            {
                return new UtenteLDB() { Username = Application.Current.Properties["username"] as string, Password = Application.Current.Properties["password"] as string };
            }
            
            if(Device.RuntimePlatform == Device.UWP)
                return null;

            if (dBConnection.Table<UtenteLDB>().Count() == 0)
                return null;   

            // Only the first stored row is used, and it is copied into Properties so the next call
            // returns from the cache.
            var utente = dBConnection.Table<UtenteLDB>().FirstOrDefault();
            Application.Current.Properties["username"] = utente.Username;
            Application.Current.Properties["password"] = utente.Password;

            return utente;
        }

        public void PostUtente(UtenteLDB utente)
        {
            Application.Current.Properties["username"] = utente.Username;
            Application.Current.Properties["password"] = utente.Password;

            if (Device.RuntimePlatform == Device.UWP)
                return;

            // Deleting every row before inserting keeps at most one stored user.
            dBConnection.DeleteAll<UtenteLDB>();
            dBConnection.Insert(utente);
        }

        public void DeleteUtente(string utenteID)
        {
            Application.Current.Properties.Remove("username");
            Application.Current.Properties.Remove("password");

            // Clearing the token, along with the cached credentials, logs the session out even on
            // UWP.
            App.Token = "";

            if (Device.RuntimePlatform == Device.UWP)
                return;

            dBConnection.DeleteAll<UtenteLDB>();
        }

        public bool GetRecensito()
        {
            // UWP always reports true, so a review is never requested there.
            if (Device.RuntimePlatform == Device.UWP || Application.Current.Properties.ContainsKey("recensito"))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public void SetRecensito()
        {
            Application.Current.Properties["recensito"] = true;
        }

        public List<ChatLDB> GetChats(string username)
        {
            // An empty table gives null, while a table holding only other users' chats gives an
            // empty list.
            if (dBConnection.Table<ChatLDB>().Count() == 0)
                return null;

            return dBConnection.Table<ChatLDB>().Where(x => x.UsernameProprietario == username).ToList();
        }

        public void PostChat(ChatLDB chatLDB)
        {
            // Upsert by Id: insert when no row has this Id, otherwise update the existing row.
            if(dBConnection.Table<ChatLDB>().FirstOrDefault(x => x.Id == chatLDB.Id) == null)
                dBConnection.Insert(chatLDB);
            else
                dBConnection.Update(chatLDB);
        }

        public void DeleteChat(ChatLDB chatID)
        {
            dBConnection.Delete(chatID);
        }
    }
}
