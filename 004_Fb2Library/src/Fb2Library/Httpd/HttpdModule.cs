/*
 * Plugs the HTTP server into the module system: on Initialize it reads the "HttpdModule"
 * configuration section, builds a MEF-based Nancy bootstrapper over the shared container and
 * creates the server host on the configured address and port. Start and Stop forward to the host
 * and raise IsStartedChanged after each call. Initialize must run first, because serverHost is
 * null until then.
 */
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;

using Fb2Library.Config;
using Fb2Library.Httpd.Config;
using Fb2Library.Modularity;

namespace Fb2Library.Httpd
{
    [ModuleExport(typeof(HttpdModule), FriendlyName = "HTTP Server module"), Export(typeof(IHttpdModule))]
    public class HttpdModule : IModule, IHttpdModule
    {
        private readonly CompositionContainer container;
        private readonly IConfigManager configManager;
        /// <summary>
        /// Assigned only in Initialize; Start, Stop and IsStarted throw NullReferenceException
        /// before that.
        /// </summary>
        private HttpServerHost serverHost;

        [ImportingConstructor]
        public HttpdModule(CompositionContainer container, IConfigManager configManager)
        {
            this.container = container;
            this.configManager = configManager;
        }

       public void Initialize()
       {
           var serverConfig = configManager.GetConfigSection<HttpdModuleConfigSection>("HttpdModule");
           MefBootstrapper bootstrapper = new MefBootstrapper(container);
           serverHost = new HttpServerHost(bootstrapper, serverConfig.ListenOn, serverConfig.ServerPort);
           // Only the start-up Start is guarded; its exception is written to the console and the
           // module stays initialised but stopped.
           try
           {
               if (serverConfig.RunAtStartup)
                   serverHost.Start();
           }
           catch(System.Exception ex)
           {
               System.Console.WriteLine(ex);
           }
       }

       /// <summary>
       /// If serverHost.Start throws, the exception propagates and IsStartedChanged is not raised.
       /// </summary>
       public void Start()
       {
           serverHost.Start();
           OnIsStartedChanged();
       }

       public void Stop()
       {
           serverHost.Stop();
           OnIsStartedChanged();
       }

       public event System.EventHandler IsStartedChanged;

       public bool IsStarted
       {
           get { return serverHost.IsStarted; }
       }

       /// <summary>
       /// Copying the delegate to a local lets the null check and the call use the same handler
       /// list.
       /// </summary>
       void OnIsStartedChanged()
       {
           var handler = IsStartedChanged;
           if(handler != null)
           {
               handler(this, System.EventArgs.Empty);
           }
       }
    }
}
