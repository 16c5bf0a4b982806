// Stand-in for the Nancy web framework, which no registry here serves: a small working replacement
// with only the members that src/LORLALIN/PRTGSensor/Nancy.cs calls. Routes, views, JSON, model
// binding and static content are served for real; NancyHost.cs beside it listens for requests.
using Nancy.Conventions;
using Nancy.Json;
using Nancy.Responses;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Script.Serialization;

namespace Nancy
{
    public enum HttpStatusCode
    {
        OK = 200,
        NotFound = 404,
        InternalServerError = 500
    }

    public class Response
    {
        public HttpStatusCode StatusCode { get; set; } = HttpStatusCode.OK;
        public string ContentType { get; set; } = "text/html; charset=utf-8";
        public byte[] Contents { get; set; } = new byte[0];

        /// <summary>
        /// The folder of the program, which holds Views/ and the static content folders.
        /// </summary>
        internal static string RootPath
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }
    }

    public class DefaultNancyBootstrapper
    {
        protected virtual void ConfigureConventions(NancyConventions conventions)
        {
        }

        internal NancyConventions GetConventions()
        {
            NancyConventions conventions = new NancyConventions();
            ConfigureConventions(conventions);
            return conventions;
        }
    }

    public abstract class NancyModule
    {
        public RouteBuilder Get { get; } = new RouteBuilder();
        public RouteBuilder Post { get; } = new RouteBuilder();
        public ViewRenderer View { get; } = new ViewRenderer();
        public ResponseFormatter Response { get; } = new ResponseFormatter();
        internal HttpListenerRequest Request { get; set; }
    }

    /// <summary>
    /// Routes of one HTTP method: literal path segments match without regard to case, a segment
    /// "{Name}" matches any one segment and reaches the route as the string member Name of its
    /// parameter.
    /// </summary>
    public class RouteBuilder
    {
        private readonly List<KeyValuePair<string, Func<dynamic, dynamic>>> routes = new List<KeyValuePair<string, Func<dynamic, dynamic>>>();

        public Func<dynamic, dynamic> this[string path]
        {
            set { routes.Add(new KeyValuePair<string, Func<dynamic, dynamic>>(path, value)); }
        }

        internal Func<object> Find(string path)
        {
            string[] parts = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();

            foreach (var route in routes)
            {
                string[] pattern = route.Key.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                IDictionary<string, object> parameters = new ExpandoObject();
                int i = 0;

                while (i < parts.Length && i < pattern.Length && (pattern[i].StartsWith("{") || string.Equals(pattern[i], parts[i], StringComparison.OrdinalIgnoreCase)))
                {
                    if (pattern[i].StartsWith("{"))
                        parameters[pattern[i].Trim('{', '}')] = parts[i];
                    i++;
                }

                if (i == parts.Length && i == pattern.Length)
                    return () => route.Value(parameters);
            }

            return null;
        }
    }

    /// <summary>
    /// Renders Views/name: "@Model" and "@Model.A.B" become the model's HTML-encoded values, and
    /// "@If.Model.A ... @EndIf" keeps its text only when that value is true.
    /// </summary>
    public class ViewRenderer
    {
        public Response this[string name, object model]
        {
            get
            {
                string html = File.ReadAllText(Path.Combine(Response.RootPath, "Views", name));
                html = Regex.Replace(html, @"@If\.(Model[\w.]*)(.*?)@EndIf", m => true.Equals(Value(model, m.Groups[1].Value)) ? m.Groups[2].Value : "", RegexOptions.Singleline);
                html = Regex.Replace(html, @"@Model(\.\w+)*", m => WebUtility.HtmlEncode(Convert.ToString(Value(model, m.Value.Substring(1)))));
                return new Response { Contents = Encoding.UTF8.GetBytes(html) };
            }
        }

        private static object Value(object model, string path)
        {
            foreach (string name in path.Split('.').Skip(1))
                model = model?.GetType().GetProperty(name).GetValue(model);
            return model;
        }
    }

    public class ResponseFormatter
    {
        public Response AsJson<TModel>(TModel model, HttpStatusCode statusCode = HttpStatusCode.OK)
        {
            return new JsonResponse(model, statusCode);
        }
    }
}

namespace Nancy.Responses
{
    public class JsonResponse : Response
    {
        public JsonResponse(object model, HttpStatusCode statusCode)
        {
            StatusCode = statusCode;
            ContentType = "application/json; charset=utf-8";
            Contents = Encoding.UTF8.GetBytes(new JavaScriptSerializer { MaxJsonLength = JsonSettings.MaxJsonLength }.Serialize(model));
        }
    }
}

namespace Nancy.Json
{
    public static class JsonSettings
    {
        // JavaScriptSerializer's own default.
        public static int MaxJsonLength { get; set; } = 2097152;
    }
}

namespace Nancy.Conventions
{
    public class NancyConventions
    {
        public List<Func<string, Response>> StaticContentsConventions { get; } = new List<Func<string, Response>>();
    }

    public static class StaticContentConventionBuilder
    {
        /// <summary>
        /// Serves the URL /requestedPath/file from the file contentPath/file beside the program;
        /// any other URL gives null.
        /// </summary>
        public static Func<string, Response> AddDirectory(string requestedPath, string contentPath)
        {
            string prefix = "/" + requestedPath + "/";
            string root = Path.GetFullPath(Path.Combine(Response.RootPath, contentPath)) + Path.DirectorySeparatorChar;

            return path =>
            {
                if (!path.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                    return null;

                string file = Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(path.Substring(prefix.Length))));
                if (!file.StartsWith(root) || !File.Exists(file))
                    return null;

                return new Response { ContentType = MimeMapping.GetMimeMapping(file), Contents = File.ReadAllBytes(file) };
            };
        }
    }
}

namespace Nancy.ModelBinding
{
    public static class ModuleExtensions
    {
        /// <summary>
        /// Fills a new TModel from the request's JSON body or, for any other body, from its form
        /// fields, by property name.
        /// </summary>
        public static TModel Bind<TModel>(this NancyModule module) where TModel : new()
        {
            string body = new StreamReader(module.Request.InputStream, module.Request.ContentEncoding).ReadToEnd();

            if ((module.Request.ContentType ?? "").Contains("json"))
                return new JavaScriptSerializer().Deserialize<TModel>(body);

            // HttpUtility would turn Mono's configuration over to System.Web's, hiding App.config.
            NameValueCollection form = new NameValueCollection();
            foreach (string[] field in body.Split('&').Select(f => f.Split(new[] { '=' }, 2)).Where(f => f.Length == 2))
                form.Add(WebUtility.UrlDecode(field[0]), WebUtility.UrlDecode(field[1]));

            TModel model = new TModel();
            foreach (PropertyInfo property in typeof(TModel).GetProperties().Where(p => form[p.Name] != null))
                property.SetValue(model, Convert.ChangeType(form[property.Name], property.PropertyType));
            return model;
        }
    }
}
