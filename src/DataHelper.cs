/*
 * Stores and queries Playlist rows in a SQLite file through the SQLite-net library, for pages that
 * list, play, favorite and delete playlists. Each method opens its own connection on FileName and
 * disposes it before returning. The Type and CanPlay fields split the rows into favorite single
 * links and browsable playlists. Every method except CreateTable catches exceptions, writes the
 * message to debug output and returns its default: false, an empty string, an empty list or
 * whatever it had assigned before the failure.
 */
using BulPlayer.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using SQLite;
using System.Linq;

namespace BulPlayer
{
    public class DataHelper
    {
        /// <summary>
        /// Path of the SQLite database file; each call opens a new connection from it.
        /// </summary>
        public string FileName { get; set; }

        public DataHelper(string dbName)
        {
            FileName = dbName;
        }

        /// <summary>
        /// Returns true only when the insert reports at least one affected row; a failed insert is
        /// caught and gives false.
        /// </summary>
        public bool AddFavorite(Playlist playlist)
        {
            bool Success = false;
            try
            {
                using (var db = new SQLiteConnection(FileName))
                {
                    Success = db.Insert(playlist) > 0;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
            }
            return Success;
        }

        /// <summary>
        /// Counts and sums Duration over playable "single_link" rows, using two separate queries.
        /// For example, two such rows give "2 Media: " followed by Global.MsToDuration of their
        /// summed Duration. With no rows the sum is zero.
        /// </summary>
        public string GetFavoriteHeader()
        {
            string response = "";
            try
            {
                using (var db = new SQLiteConnection(FileName))
                {
                    int duration = db.Table<Playlist>().Where(i => i.Type == "single_link" && i.CanPlay == true).Sum(item => item.Duration);
                    int counting = db.Table<Playlist>().Count(i => i.Type == "single_link" && i.CanPlay == true);

                    response += "" + counting + " Media:";
                    response += " " + Global.MsToDuration(duration);
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
            }
            return response;
        }

        /// <summary>
        /// The count uses both BaseUrl and type, but the m3u/single_url duration sums every row
        /// with that BaseUrl whatever its Type. For example, three matching "json" rows give " 3
        /// Channels". Any other type leaves the result empty.
        /// </summary>
        public string GetPlaylistHeader(string tvgUrl, string type)
        {
            string response = "";
            try
            {
                using (var db = new SQLiteConnection(FileName))
                {
                    int count = db.Table<Playlist>().Where(p => p.BaseUrl == tvgUrl && p.Type == type).ToList().Count();
                    if (type == "json")
                    {
                        response += " " + count + " Channels";
                    }
                    else if (type == "m3u" || type == "single_url")
                    {
                        response += " " + count + " Media:";
                        int duration = db.Table<Playlist>().Where(p => p.BaseUrl == tvgUrl).Sum(item => item.Duration);
                        response += " " + Global.MsToDuration(duration);
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
            }
            return response;
        }

        /// <summary>
        /// Only playable "single_link" rows flagged as favorite are returned, oldest LastAccess
        /// first.
        /// </summary>
        public List<Playlist> GetFavoriteOnly()
        {
            List<Playlist> playlists = new List<Playlist>();
            try
            {
                using (var db = new SQLiteConnection(FileName))
                {
                    playlists = db.Table<Playlist>()
                        .Where(p => p.Type == "single_link" && p.CanPlay == true && p.IsFavorite == true)
                        .OrderBy(i => i.LastAccess).ToList();
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
            }
            return playlists;
        }

        /// <summary>
        /// Lists the rows that are neither "single_link" nor playable, which is what the main page
        /// shows, ordered by LastAccess ascending.
        /// </summary>
        public List<Playlist> GetAllPlaylist()
        {
            List<Playlist> playlists = new List<Playlist>();
            try
            {
                using (var db = new SQLiteConnection(FileName))
                {
                    playlists = db.Table<Playlist>()
                        .Where(p => p.Type != "single_link" && p.CanPlay == false)
                        .OrderBy(i => i.LastAccess).ToList();
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
            }
            return playlists;
        }

        /// <summary>
        /// FirstOrDefault returns null when no row has this BaseUrl and Type, so callers can
        /// receive null rather than the empty Playlist created first.
        /// </summary>
        public Playlist GetPlaylist(string tvgurl, string tvgtype)
        {
            Playlist playlist = new Playlist();
            try
            {
                using (var db = new SQLiteConnection(FileName))
                {
                    var search = db.Table<Playlist>().Where(i => i.BaseUrl == tvgurl && i.Type == tvgtype);
                    playlist = search.FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
            }
            return playlist;
        }

        /// <summary>
        /// The first row with this BaseUrl is matched regardless of Type. Its favorite flag is set,
        /// LastAccess is stamped with local time, and it is written back. The result is true when
        /// Update reports a changed row.
        /// </summary>
        public bool UpdateFavoritePlaylist(string tvgurl, bool isFavorite)
        {
            bool Success = false;
            try
            {
                Playlist playlist = new Playlist();
                using (var db = new SQLiteConnection(FileName))
                {
                    var search = db.Table<Playlist>().Where(i => i.BaseUrl == tvgurl);
                    playlist = search.FirstOrDefault();
                    playlist.IsFavorite = isFavorite;
                    playlist.LastAccess = DateTime.Now;
                    Success = db.Update(playlist) > 0;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
            }
            return Success;
        }

        public bool RemovePlaylist(string tvgurl, string type)
        {
            bool Success = false;
            try
            {
                Playlist playlist = new Playlist();
                using (var db = new SQLiteConnection(FileName))
                {
                    var search = db.Table<Playlist>().Where(i => i.BaseUrl == tvgurl && i.Type == type);
                    playlist = search.FirstOrDefault();
                    // The result is true when the matching row was deleted, or when no row with
                    // this BaseUrl and Type remains afterwards.
                    Success = (playlist != null && db.Delete(playlist) > 0) || db.Table<Playlist>()
                        .Where(p => p.BaseUrl == tvgurl && p.Type == type).ToList().Count() == 0;

                    // A "json" playlist also removes every other row that shares its BaseUrl.
                    // Success ends up reflecting only the last loop iteration. If no such rows
                    // remain, the loop does not run and the earlier result stands.
                    if (type == "json")
                    {
                        List<Playlist> playlists = db.Table<Playlist>().Where(p => p.BaseUrl == tvgurl).ToList();
                        foreach (var item in playlists)
                        {
                            Success = db.Delete(item) > 0 || db.Table<Playlist>()
                        .Where(p => p.BaseUrl == tvgurl).ToList().Count() == 0;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
            }
            return Success;
        }

        /// <summary>
        /// Has no exception handling, so a failure here reaches the caller. Defines the Playlist
        /// table from the model's mapping.
        /// </summary>
        public void CreateTable()
        {
            using (var db = new SQLiteConnection(FileName))
            {
                db.CreateTable<Playlist>();
            }
        }

        /// <summary>
        /// Looks up the row with the fixed radio playlist BaseUrl, matching any Type. Returns null
        /// when that row is absent.
        /// </summary>
        public Playlist GetRadioProfile()
        {
            Playlist playlist = new Playlist();
            try
            {
                using (var db = new SQLiteConnection(FileName))
                {
                    var search = db.Table<Playlist>().Where(i => i.BaseUrl == "https://bulplayer.app/radios/playlist");
                    playlist = search.FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
            }
            return playlist;
        }
    }
}
