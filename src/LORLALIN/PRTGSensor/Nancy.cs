/*
 * Hosts the web interface and JSON API with Nancy. The bootstrapper maps static folders and lifts
 * the JSON size limit. HomeController registers the HTML views, a GET and a POST dispatcher keyed
 * on the {Function} segment, a JSON sensor API and a PRTG XML endpoint. Sensor values come from
 * Globe.SensorData, configuration from Config, and logs and leases from Logs and Information.
 */
using Nancy;
using Nancy.Conventions;
using Nancy.ModelBinding;
using Nancy.Json;
using Nancy.Responses;
using Raspberry.IO.Components.Sensors.Temperature.Dht;
using System;
using System.Collections.Generic;

namespace LORLALIN.PRTGSensor
{
    public class NancyBoostrapper : DefaultNancyBootstrapper
    {
        protected override void ConfigureConventions(NancyConventions conventions)
        {
            base.ConfigureConventions(conventions);
            // AddDirectory maps a request path to a folder, so /CSS/site.css is served from the
            // Content folder.
            conventions.StaticContentsConventions.Add(StaticContentConventionBuilder.AddDirectory("Scripts", "Scripts"));
            conventions.StaticContentsConventions.Add(StaticContentConventionBuilder.AddDirectory("CSS", "Content"));
            conventions.StaticContentsConventions.Add(StaticContentConventionBuilder.AddDirectory("Fonts", "fonts"));
            conventions.StaticContentsConventions.Add(StaticContentConventionBuilder.AddDirectory("Images", "images"));
            // Raising the limit keeps a long log list from exceeding the default maximum JSON
            // length during serialization.
            Nancy.Json.JsonSettings.MaxJsonLength = Int32.MaxValue;
        }
    }

    public class HomeController : NancyModule
    {
        public HomeController() : base()
        {

            // The reading is copied once, when the controller is constructed, so the JSON routes
            // below return those values rather than rereading Globe.SensorData.
            var data = new SensorData
                {
                hum = Globe.SensorData.RelativeHumidity.Percent,
                temp = Globe.SensorData.Temperature.DegreesCelsius
                };

            Get["/"] = _ =>
            {
                return View["index.html", data];
            };

            Get["/Logs"] = _ =>
                        {


                            // The view model is only the ISC-DHCPD flag, read from app settings on
                            // each request.
                            return View["logs.html", Globe.ISCDHCPDInstalled];
                        };

            Get["/Config"] = _ =>
                        {
                            ConfigModel cM = new ConfigModel()
                            {
                                RaspberryNetwork = Config.GetRaspberryNetwork(),
                                DHCPNetwork = Config.GetDHCPNetwork(),
                                ISCDHCPEnabled = Globe.ISCDHCPDInstalled
                            };

                            return View["config.html", cM];
                        };

            Get["/json/{Function}"] = p =>
            {
                // Function names are compared lower-cased, so /json/GetDHCPLog and
                // /json/getdhcplog reach the same branch; an unmatched name returns 404.
                if (((string)p.Function).ToLower() == "getdhcplog")
                {
                    return Response.AsJson<List<LogOutput>>(Logs.GetDHCPLog(), HttpStatusCode.OK);
                }

                if (((string)p.Function).ToLower() == "getsensorlog")
                {
                    return Response.AsJson<List<LogOutput>>(Logs.GetSensorLog(), HttpStatusCode.OK);
                }

                if (((string)p.Function).ToLower() == "getsensors")
                {
                    return Response.AsJson<SensorData>(data, HttpStatusCode.OK);
                }

                if (((string)p.Function).ToLower() == "getdhcplease")
                {
                    return Response.AsJson<List<DHCPLease>>(Information.GetDHCPLease(), HttpStatusCode.OK);
                }

                return HttpStatusCode.NotFound;
            };

            Post["/json/{Function}"] = p =>
            {
                if (((string)p.Function).ToLower() == "setdhcpconfig")
                {
                    // Bind fills the model from the request body or form, and OK is returned
                    // whenever the Config call returns.
                    Config.SetDHCPNetwork(this.Bind<DHCPNetworkConfig>());
                    return HttpStatusCode.OK;
                }

                if (((string)p.Function).ToLower() == "setraspberrypiconfig")
                {
                    Config.SetRaspberryNetwork(this.Bind<RaspberryNetworkConfig>());
                    return HttpStatusCode.OK;
                }

                return HttpStatusCode.NotFound;
            };

            Get["/api/json/{Function}"] = p =>
            {
                if (((string)p.Function).ToLower() == "all")
                {
                    return Response.AsJson<SensorData>(data, HttpStatusCode.OK);
                }

                if (((string)p.Function).ToLower() == "temp")
                {
                    // Wraps the single value so the JSON holds only that field, for example
                    // {"temp":21.5}.
                    var dat = new SensorDataTemp { temp = data.temp };
                    return Response.AsJson<SensorDataTemp>(dat, HttpStatusCode.OK);
                }

                if (((string)p.Function).ToLower() == "hum")
                {
                    var dat = new SensorDataHum { hum = data.hum };
                    return Response.AsJson<SensorDataHum>(dat, HttpStatusCode.OK);
                }

                return HttpStatusCode.NotFound;
            };

            Get["/api/xml"] = p =>
            {
                // Returns PRTG XML as a plain string; AllSensors reads Globe.SensorData at request
                // time instead of using the data snapshot above.
                return new AllSensors().Execute(null).ToXML();
            };

        }
    }
}
