/*
 * Declares showing an interstitial ad for the ad unit it is given.
 */
namespace Eldadex
{
    public interface IAdmobInterstitial
    {
        void Show(string adUnit);

    }
}
