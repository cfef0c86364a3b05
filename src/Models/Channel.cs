namespace BulPlayer.Models
{
    /// <summary>
    /// One entry of a JSON playlist's "channels" array.
    /// </summary>
    public class Channel
    {
        public string Title { get; set; }
        public string Uri { get; set; }
    }
}
