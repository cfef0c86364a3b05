using System;
using SQLite;

namespace BulPlayer.Models
{
    /// <summary>
    /// One media source of the home list, stored by DataHelper.
    /// </summary>
    public class Playlist
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string BaseUrl { get; set; }
        public string Type { get; set; }
        public string Title { get; set; }
        public bool CanPlay { get; set; }
        public int Duration { get; set; }
        public bool IsFavorite { get; set; }
        public DateTime LastAccess { get; set; }
    }
}
