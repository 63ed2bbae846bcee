/*
 * Contract for holding one ExoPlayer: Initialize creates it, then PrepareUriPlayer loads media
 * from a URI string.
 */
using Android.Content;
using Com.Google.Android.Exoplayer2;

namespace Lucy.Droid.Common.Services
{
    public interface IPlayerManager
    {
        SimpleExoPlayer Player { get; set; }
        void Initialize(Context context);
        void PrepareUriPlayer(string uri);
    }
}
