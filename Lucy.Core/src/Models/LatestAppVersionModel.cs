/*
 * Holds the latest app version string as reported.
 */
namespace Lucy.Core.Models
{
    public class LatestAppVersionModel
    {
        public string LatestAppVersion { get; set; }
    }
}
