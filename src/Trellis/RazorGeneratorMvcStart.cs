using System.Web;
using System.Web.Hosting;
using System.Web.Mvc;
using System.Web.WebPages;
using RazorGenerator.Mvc;

[assembly: WebActivatorEx.PreApplicationStartMethod(typeof(Trellis.RazorGeneratorMvcStart), "Start")]

namespace Trellis {
    public static class RazorGeneratorMvcStart {
        public static void Start() {
            // The engine serves views compiled into this assembly.
            var engine = new PrecompiledMvcEngine(typeof(RazorGeneratorMvcStart).Assembly) {
                // Automatically enable live reloading of Razor views when the files change, in a
                // development environment; no request exists yet when this runs
                UsePhysicalViewsIfNewer = HostingEnvironment.IsDevelopmentEnvironment
            };

            // Index zero makes it the first engine consulted, ahead of the default Razor engine.
            ViewEngines.Engines.Insert(0, engine);

            // StartPage lookups are done by WebPages. 
            VirtualPathFactoryManager.RegisterVirtualPathFactory(engine);
        }
    }
}
