// Stand-in for FFImageLoading (not served by NuGet here): the image service only keeps its configuration (images are the renderer's business).
using System;
using FFImageLoading.Config;

namespace FFImageLoading
{
    public interface IImageService
    {
        Configuration Config { get; }

        void Initialize(Configuration configuration);
    }

    public class ImageService : IImageService
    {
        private static readonly ImageService _instance = new ImageService();

        private volatile Configuration _config = new Configuration();

        private ImageService()
        {
        }

        public static IImageService Instance => _instance;

        public Configuration Config => _config;

        public void Initialize(Configuration configuration)
        {
            _config = configuration ?? throw new ArgumentNullException(nameof(configuration));
        }
    }
}

namespace FFImageLoading.Config
{
    public class Configuration
    {
        public TimeSpan DiskCacheDuration { get; set; }
    }
}
