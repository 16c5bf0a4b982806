using Nancy.Hosting.Self;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Web.Script.Serialization;
using Xunit;

// The tests share the program's fixed system paths and Globe.SensorData.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LORLALIN.PRTGSensor.Tests
{
    /// <summary>
    /// The program's web server on 127.0.0.1 at the configured port, started once with a first
    /// reading, and the system command stand-ins first on PATH.
    /// </summary>
    public static class Host
    {
        private static readonly HttpClient Client = Start();

        private static HttpClient Start([CallerFilePath] string source = "")
        {
            string stubs = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(source), "../../stubs/bin"));
            Environment.SetEnvironmentVariable("PATH", stubs + ":" + Environment.GetEnvironmentVariable("PATH"));
            Refresh("20 40");

            Uri uri = new Uri("http://127.0.0.1:" + ConfigurationManager.AppSettings.Get("ListeningPort"));
            new NancyHost(uri).Start();
            return new HttpClient { BaseAddress = uri };
        }

        /// <summary>
        /// Reads the sensor stand-in once from a readings file of these lines.
        /// </summary>
        public static void Refresh(params string[] readings)
        {
            string file = Path.GetTempFileName();
            File.WriteAllLines(file, readings);
            Environment.SetEnvironmentVariable("DHT11_READINGS", file);
            Sensor.Refresh();
        }

        public static HttpResponseMessage Get(string path)
        {
            return Client.GetAsync(path).Result;
        }

        public static string GetString(string path)
        {
            HttpResponseMessage response = Get(path);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return response.Content.ReadAsStringAsync().Result;
        }

        public static T GetJson<T>(string path)
        {
            return new JavaScriptSerializer().Deserialize<T>(GetString(path));
        }

        public static void Post(string path, Dictionary<string, string> form)
        {
            Assert.Equal(HttpStatusCode.OK, Client.PostAsync(path, new FormUrlEncodedContent(form)).Result.StatusCode);
        }

        /// <summary>
        /// Writes a fixture file, or deletes it when no lines are given.
        /// </summary>
        public static void Write(string path, params string[] lines)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.Delete(path);
            if (lines.Length > 0)
                File.WriteAllLines(path, lines);
        }
    }
}
