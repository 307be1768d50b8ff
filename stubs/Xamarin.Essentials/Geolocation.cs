// Stands in for the phone's GPS receiver (Xamarin.Essentials Geolocation). The fixes come from a
// track file named by the DALMEDOR_GPS environment variable: one fix per line,
//   latitude,longitude[,accuracy]
// in decimal degrees with '.' as decimal point, accuracy in meters (left out: none given). Blank
// lines and lines starting with '#' are skipped. Each GetLocationAsync call returns the next fix of
// the file, stamped with the current time (UTC); with no such file, or past its last line, there is
// no fix (null). Pointing DALMEDOR_GPS at another file starts again at that file's first line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Geolocation
    {
        static readonly object gate = new object();
        static string trackPath;
        static List<string[]> track = new List<string[]>();
        static int next;

        public static Task<Location> GetLocationAsync() => GetLocationAsync(null, CancellationToken.None);

        public static Task<Location> GetLocationAsync(GeolocationRequest request) => GetLocationAsync(request, CancellationToken.None);

        public static Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken)
        {
            cancelToken.ThrowIfCancellationRequested();
            lock (gate)
            {
                var path = Environment.GetEnvironmentVariable("DALMEDOR_GPS");
                if (path != trackPath)
                {
                    trackPath = path;
                    track = ReadTrack(path);
                    next = 0;
                }
                if (next >= track.Count)
                    return Task.FromResult<Location>(null);

                var fields = track[next++];
                var location = new Location(Number(fields[0]), Number(fields[1]), DateTimeOffset.UtcNow);
                if (fields.Length > 2 && fields[2].Trim().Length > 0)
                    location.Accuracy = Number(fields[2]);
                return Task.FromResult(location);
            }
        }

        static List<string[]> ReadTrack(string path)
        {
            var fixes = new List<string[]>();
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return fixes;
            foreach (var line in File.ReadAllLines(path))
            {
                var text = line.Trim();
                if (text.Length == 0 || text.StartsWith("#"))
                    continue;
                fixes.Add(text.Split(','));
            }
            return fixes;
        }

        static double Number(string text) => double.Parse(text.Trim(), CultureInfo.InvariantCulture);
    }

    /// <summary>What the app asks of the receiver; the track file's fixes are what they are.</summary>
    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
        }
    }

    public enum GeolocationAccuracy
    {
        Best
    }

    /// <summary>The phone has no such feature (here: never thrown, the stand-in phone has GPS).</summary>
    public class FeatureNotSupportedException : Exception
    {
    }

    /// <summary>The feature is switched off (here: never thrown, the stand-in's GPS is on).</summary>
    public class FeatureNotEnabledException : Exception
    {
    }

    /// <summary>The user denied the permission (here: never thrown, the stand-in grants it).</summary>
    public class PermissionException : Exception
    {
    }
}
