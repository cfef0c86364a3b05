using BulPlayer.Models;
using System;
using System.IO;

namespace BulPlayer
{
    /// <summary>
    /// The DataHelper on the app's own database file, with its table created.
    /// </summary>
    public class UrlDbHelper : DataHelper
    {
        public UrlDbHelper() : base(Path.Combine(Environment.GetFolderPath(
            Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "bulplayer.db3"))
        {
            CreateTable();
        }

        /// <summary>
        /// A new source is not yet playable, so GetAllPlaylist lists it on the home screen.
        /// </summary>
        public bool AddPlaylist(string url, string type, string name)
        {
            return AddFavorite(new Playlist
            {
                BaseUrl = url,
                Type = type,
                Title = name,
                CanPlay = false,
                LastAccess = DateTime.Now
            });
        }
    }
}
