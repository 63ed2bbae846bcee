// Stand-in for Xamarin.Essentials (not served by NuGet here): what would open another app (browser, map, dialer) prints one line instead.
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum BrowserLaunchMode
    {
        SystemPreferred = 0,
        External = 1,
    }

    public static class Browser
    {
        /// <summary>Prints "[browser] uri". Like the real one, a null uri throws synchronously.</summary>
        public static Task OpenAsync(Uri uri, BrowserLaunchMode launchMode)
        {
            if (uri == null)
            {
                throw new ArgumentNullException(nameof(uri));
            }

            Console.Out.WriteLine($"[browser] {uri.AbsoluteUri}");
            return Task.CompletedTask;
        }

        /// <summary>Like the real one: new Uri(uri), so a relative or malformed text throws synchronously.</summary>
        public static Task OpenAsync(string uri)
        {
            return OpenAsync(new Uri(uri), BrowserLaunchMode.SystemPreferred);
        }
    }

    public class Placemark
    {
        public string CountryName { get; set; }

        public string AdminArea { get; set; }

        public string Thoroughfare { get; set; }

        public string SubThoroughfare { get; set; }

        public string Locality { get; set; }

        public string PostalCode { get; set; }
    }

    public class MapLaunchOptions
    {
        public string Name { get; set; }
    }

    public static class Map
    {
        /// <summary>Prints "[map] name: street, postal code and town, region, country" (empty parts left out).</summary>
        public static Task OpenAsync(Placemark placemark, MapLaunchOptions options)
        {
            if (placemark == null)
            {
                throw new ArgumentNullException(nameof(placemark));
            }

            var parts = new[]
                {
                    Join(placemark.Thoroughfare, placemark.SubThoroughfare),
                    Join(placemark.PostalCode, placemark.Locality),
                    placemark.AdminArea,
                    placemark.CountryName,
                }
                .Where(part => !string.IsNullOrWhiteSpace(part));
            var address = string.Join(", ", parts);
            var name = options?.Name;

            Console.Out.WriteLine(string.IsNullOrWhiteSpace(name) ? $"[map] {address}" : $"[map] {name}: {address}");
            return Task.CompletedTask;
        }

        private static string Join(string first, string second)
        {
            return $"{first} {second}".Trim();
        }
    }

    public static class PhoneDialer
    {
        /// <summary>Prints "[dialer] number". Like the real one, an empty number throws.</summary>
        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
            {
                throw new ArgumentNullException(nameof(number));
            }

            Console.Out.WriteLine($"[dialer] {number}");
        }
    }
}
