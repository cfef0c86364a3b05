namespace BulPlayer.Admob
{
    /// <summary>
    /// A full-screen ad, given by the platform through DependencyService.
    /// </summary>
    public interface IAdInterstitial
    {
        void ShowAd();
    }
}
