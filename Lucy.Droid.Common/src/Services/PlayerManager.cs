/*
 * Creates one ExoPlayer with adaptive track selection and loads media into it from URI strings.
 * Initialize must run before PrepareUriPlayer, because it builds both the player and the data
 * source factory that media sources read through.
 */
using Android.Content;
using Com.Google.Android.Exoplayer2;
using Com.Google.Android.Exoplayer2.Extractor;
using Com.Google.Android.Exoplayer2.Source;
using Com.Google.Android.Exoplayer2.Trackselection;
using Com.Google.Android.Exoplayer2.Upstream;
using Com.Google.Android.Exoplayer2.Util;
using Android.Net;
using Uri = Android.Net.Uri;

namespace Lucy.Droid.Common.Services
{
    public class PlayerManager : IPlayerManager
    {
        public SimpleExoPlayer Player { get; set; }
        private DefaultDataSourceFactory _defaultDataSourceFactory;

        public void Initialize(Context context)
        {
            // HTTP requests carry a user agent built from the app's label.
            var httpDataSourceFactory = new DefaultHttpDataSourceFactory(Util.GetUserAgent(context, context.ApplicationInfo.LoadLabel(context.PackageManager)));
            _defaultDataSourceFactory = new DefaultDataSourceFactory(context, null, httpDataSourceFactory);

            var trackSelectionFactory = new AdaptiveTrackSelection.Factory(new DefaultBandwidthMeter());
            var trackSelector = new DefaultTrackSelector(trackSelectionFactory);

            Player = ExoPlayerFactory.NewSimpleInstance(context, trackSelector);
        }

        public void PrepareUriPlayer(string uri)
        {
            // Detaches any video surface before the new source is prepared; the same player
            // instance is reused for every URI.
            Player.ClearVideoSurface();

            // No event handler or listener is attached to the media source.
            var source = new ExtractorMediaSource(Uri.Parse(uri), _defaultDataSourceFactory, new DefaultExtractorsFactory(), null, null);

            Player.Prepare(source);
        }
    }
}
