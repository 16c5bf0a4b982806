// Stand-in for Nancy's self-host (Nancy.Hosting.Self), which no registry here serves: listens with
// HttpListener on the given addresses and answers each request by the static content conventions
// of the program's bootstrapper first, then by the routes of its modules, a new module a request.
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace Nancy.Hosting.Self
{
    public class NancyHost
    {
        private readonly HttpListener listener = new HttpListener();
        private Conventions.NancyConventions conventions;
        private Type[] modules;

        public NancyHost(params Uri[] baseUris)
        {
            // Only the scheme, host and port of each base URI are kept, so routes are never served
            // under a base path, unlike Nancy's self-host, which serves them beneath it.
            foreach (Uri uri in baseUris)
                listener.Prefixes.Add(uri.GetLeftPart(UriPartial.Authority) + "/");
        }

        public void Start()
        {
            // This stand-in is compiled into the program, so the program's own types are here.
            Type[] types = typeof(NancyHost).Assembly.GetTypes();
            Type bootstrapper = types.FirstOrDefault(t => t.IsSubclassOf(typeof(DefaultNancyBootstrapper))) ?? typeof(DefaultNancyBootstrapper);
            conventions = ((DefaultNancyBootstrapper)Activator.CreateInstance(bootstrapper)).GetConventions();
            modules = types.Where(t => t.IsSubclassOf(typeof(NancyModule)) && !t.IsAbstract).ToArray();

            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                Response response;

                try
                {
                    response = Answer(context.Request);
                }
                catch (Exception)
                {
                    response = new Response { StatusCode = HttpStatusCode.InternalServerError };
                }

                try
                {
                    context.Response.StatusCode = (int)response.StatusCode;
                    context.Response.ContentType = response.ContentType;
                    context.Response.ContentLength64 = response.Contents.Length;
                    context.Response.OutputStream.Write(response.Contents, 0, response.Contents.Length);
                    context.Response.Close();
                }
                catch (Exception)
                {
                    context.Response.Abort();
                }
            }
        }

        private Response Answer(HttpListenerRequest request)
        {
            string path = request.Url.AbsolutePath;

            foreach (var convention in conventions.StaticContentsConventions)
            {
                Response file = convention(path);
                if (file != null)
                    return file;
            }

            foreach (Type type in modules)
            {
                NancyModule module = (NancyModule)Activator.CreateInstance(type);
                // Methods other than POST use the GET routes, and the first matching module in
                // type order answers; Nancy keeps routes per method and picks the best match.
                Func<object> route = (request.HttpMethod == "POST" ? module.Post : module.Get).Find(path);
                if (route == null)
                    continue;

                module.Request = request;
                object result = route();

                if (result is Response)
                    return (Response)result;
                if (result is HttpStatusCode)
                    return new Response { StatusCode = (HttpStatusCode)result };
                return new Response { Contents = Encoding.UTF8.GetBytes(Convert.ToString(result)) };
            }

            return new Response { StatusCode = HttpStatusCode.NotFound };
        }
    }
}
