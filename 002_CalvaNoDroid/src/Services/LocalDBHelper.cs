using System;
using System.IO;
using CalvaNo.Droid.Services;
using CalvaNo.Services.Interfaces;
using Xamarin.Forms;

[assembly: Dependency(typeof(LocalDBHelper))]
namespace CalvaNo.Droid.Services
{
    /// <summary>
    /// Keeps the SQLite database in the app's personal folder.
    /// </summary>
    public class LocalDBHelper : ILocalDBHelper
    {
        public string GetLocalPath(string databaseName)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), databaseName);
        }
    }
}
