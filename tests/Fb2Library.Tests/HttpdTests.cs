using System;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using System.Reflection;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using Fb2Library.Config;
using Fb2Library.Httpd;
using Fb2Library.Httpd.Config;
using Xunit;

namespace Fb2Library.Tests
{
    public class HttpdTests
    {
        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// The Httpd assembly's parts as App's AssemblyCatalog finds them, less the WPF types Mono
        /// can't load.
        /// </summary>
        private static ComposablePartCatalog HttpdCatalog()
        {
            Type[] types;
            try
            {
                types = typeof(HttpServerHost).Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types.Where(t => t != null).ToArray();
            }
            return new TypeCatalog(types);
        }

        private static HttpServerHost StartHost(int port)
        {
            var container = new CompositionContainer(HttpdCatalog());
            var host = new HttpServerHost(new MefBootstrapper(container), IPAddress.Loopback, port);
            host.Start();
            return host;
        }

        [Fact]
        public void RootRedirectsToTheOpdsCatalog()
        {
            int port = FreePort();
            HttpServerHost host = StartHost(port);
            try
            {
                using (var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
                using (HttpResponseMessage response = client.GetAsync("http://127.0.0.1:" + port + "/").Result)
                {
                    Assert.Equal(HttpStatusCode.SeeOther, response.StatusCode);
                    Assert.Equal("/opds", response.Headers.Location.OriginalString);
                }
            }
            finally
            {
                host.Stop();
            }
        }

        [Fact]
        public void StopReleasesThePort()
        {
            int port = FreePort();
            HttpServerHost host = StartHost(port);
            Assert.True(host.IsStarted);

            host.Stop();

            Assert.False(host.IsStarted);
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            listener.Stop();
        }

        [Fact]
        public void OptionsPageEditsReachTheSectionOnlyWhenAccepted()
        {
            // The Web Server page edits its section through a wrapper; a dialog works on a snapshot.
            var section = new HttpdModuleConfigSection();
            var page = new ConfigSectionWrapper(section);
            var changed = new System.Collections.Generic.List<string>();
            page.ConfigurationChanged += (s, e) => changed.Add(e.PropertyName);

            page.SetValue("ServerPort", 9090);
            Assert.Equal(8080, section.ServerPort);
            page.RejectChanges();
            Assert.Equal(8080, page.GetValue("ServerPort"));

            ConfigSectionWrapper dialog = page.CreateSnapshot();
            dialog.SetValue("ServerPort", 9191);
            dialog.AcceptChanges();
            Assert.Equal(9191, page.GetValue("ServerPort"));
            Assert.Equal(8080, section.ServerPort);

            page.AcceptChanges();
            Assert.Equal(9191, section.ServerPort);
            Assert.Equal(new[] { "ServerPort" }, changed);
        }
    }
}
