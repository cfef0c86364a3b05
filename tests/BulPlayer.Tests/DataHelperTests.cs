/*
 * Checks what DataHelper's queries return for the home list, the favourites, the headers, lookup,
 * favourite marking and removal. Each fact builds its rows through Add, which also asserts that
 * AddFavorite reports success, and then compares the query results with fixed expectations.
 */
using System;
using System.IO;
using System.Linq;
using BulPlayer.Models;
using Xunit;

namespace BulPlayer.Tests
{
    /// <summary>
    /// The playlist store's rules, as DataHelper's comments give them.
    /// </summary>
    public class DataHelperTests
    {
        /// <summary>
        /// xUnit builds a new instance for every fact, so each fact gets its own uniquely named
        /// file in the temp folder and starts on an empty table.
        /// </summary>
        readonly DataHelper store = new DataHelper(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db3"));

        public DataHelperTests()
        {
            store.CreateTable();
        }

        /// <summary>
        /// minutesAgo moves LastAccess back, so facts can set the order of rows; Title is left
        /// null.
        /// </summary>
        void Add(string url, string type, bool canPlay = false, int duration = 0, bool favorite = false, int minutesAgo = 0)
        {
            Assert.True(store.AddFavorite(new Playlist
            {
                BaseUrl = url,
                Type = type,
                CanPlay = canPlay,
                Duration = duration,
                IsFavorite = favorite,
                LastAccess = DateTime.Now.AddMinutes(-minutesAgo)
            }));
        }

        [Fact]
        public void ListsHomeSourcesApartFromPlayableFavourites()
        {
            Add("http://x/new.mp4", "mp4");
            Add("http://x/old.json", "json", minutesAgo: 5);
            Add("http://x/fav", "single_link", canPlay: true, duration: 3600000, favorite: true);
            Add("http://x/plain", "single_link", canPlay: true, duration: 123000);
            Add("http://x/broken", "single_link");

            // Only the two rows that are neither playable nor single_link are expected, and the
            // one accessed five minutes ago comes first.
            Assert.Equal(new[] { "http://x/old.json", "http://x/new.mp4" }, store.GetAllPlaylist().Select(p => p.BaseUrl));
            Assert.Equal("http://x/fav", Assert.Single(store.GetFavoriteOnly()).BaseUrl);
            // Both playable rows count, favourite or not: 3 600 000 ms plus 123 000 ms is 3 723 s,
            // which prints as 01:02:03.
            Assert.Equal("2 Media: 01:02:03", store.GetFavoriteHeader());
        }

        [Fact]
        public void HeadersCountTheRowsOfTheirUrlAndType()
        {
            Add("http://x/list.json", "json");
            Add("http://x/list.json", "json");
            Add("http://x/media", "single_url", duration: 60000);
            Add("http://x/media", "m3u", duration: 1000);

            Assert.Equal(" 2 Channels", store.GetPlaylistHeader("http://x/list.json", "json"));
            // One single_url row is counted, yet 00:01:01 is 60 000 ms plus the m3u row's 1 000
            // ms, so the expected time covers both rows of that url.
            Assert.Equal(" 1 Media: 00:01:01", store.GetPlaylistHeader("http://x/media", "single_url"));
            Assert.Equal("", store.GetPlaylistHeader("http://x/media", "mp4"));
        }

        [Fact]
        public void GetUpdateAndRemoveFindTheirRows()
        {
            Add("http://x/clip.mp4", "mp4");
            Add("http://x/list.json", "json");
            Add("http://x/list.json", "json");
            Add("http://x/list.json", "single_link", canPlay: true);

            Assert.Null(store.GetPlaylist("http://x/clip.mp4", "json"));
            // Only a url is passed, and false is expected when no row has it.
            Assert.False(store.UpdateFavoritePlaylist("http://x/none", true));
            Assert.True(store.UpdateFavoritePlaylist("http://x/clip.mp4", true));
            Assert.True(store.GetPlaylist("http://x/clip.mp4", "mp4").IsFavorite);

            Assert.True(store.RemovePlaylist("http://x/list.json", "json"));
            Assert.Null(store.GetPlaylist("http://x/list.json", "json"));
            // Removing the url with type json is expected to take the single_link row of the same
            // url as well.
            Assert.Null(store.GetPlaylist("http://x/list.json", "single_link"));
            Assert.True(store.RemovePlaylist("http://x/clip.mp4", "mp4"));
            Assert.Empty(store.GetAllPlaylist());
        }
    }
}
