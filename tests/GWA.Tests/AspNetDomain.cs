/*
 * Builds an ASP.NET application domain in a fresh temporary folder and runs test code inside it as
 * if serving a request. Create copies the test DLLs into bin and writes the web.config before the
 * host is created. AspNetRunner subclasses then wrap work in InRequest. RepoPaths locates the test
 * output and the repository root.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;

namespace GWA.Tests
{
    /// <summary>
    /// Creates an ASP.NET application domain (as the host serves the application) rooted at a temporary
    /// folder holding the given web.config and, in bin, the test output.
    /// </summary>
    public static class AspNetDomain
    {
        public static T Create<T>(string webConfig) where T : MarshalByRefObject
        {
            // A new GUID per call gives each domain its own folder.
            string root = Path.Combine(Path.GetTempPath(), "gwa-tests-" + Guid.NewGuid().ToString("N"));
            string bin = Path.Combine(root, "bin");
            Directory.CreateDirectory(bin);
            foreach (string dll in Directory.GetFiles(RepoPaths.TestBin, "*.dll"))
                File.Copy(dll, Path.Combine(bin, Path.GetFileName(dll)));
            File.WriteAllText(Path.Combine(root, "web.config"), webConfig);
            // The object of type T is created inside the new domain, and a remoting proxy to it is
            // returned.
            return (T)ApplicationHost.CreateApplicationHost(typeof(T), "/", root);
        }
    }

    /// <summary>
    /// Runs code inside the ASP.NET domain with a request context and an in-process session.
    /// </summary>
    public abstract class AspNetRunner : MarshalByRefObject
    {
        public override object InitializeLifetimeService()
        {
            // A null lease never expires, so the proxy stays connected however long a test runs.
            return null;
        }

        protected T InRequest<T>(Func<T> body)
        {
            HttpContext context = new HttpContext(new SimpleWorkerRequest("Default.aspx", "", new StringWriter()));
            // Adds a new in-process session with a 20-minute timeout and cookie mode.
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer(
                Guid.NewGuid().ToString("N"), new SessionStateItemCollection(), new HttpStaticObjectsCollection(),
                20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = context;
            try
            {
                return body();
            }
            finally
            {
                // Cleared in finally, so a throwing body leaves no context behind.
                HttpContext.Current = null;
            }
        }
    }

    public static class RepoPaths
    {
        public static string TestBin
        {
            get { return Path.GetDirectoryName(typeof(RepoPaths).Assembly.Location); }
        }

        public static string Root
        {
            get
            {
                string dir = TestBin;
                // Climbs parent folders; with no such ancestor, dir becomes null past the drive
                // root and Path.Combine throws.
                while (!File.Exists(Path.Combine(dir, "build.sh")))
                    dir = Path.GetDirectoryName(dir);
                return dir;
            }
        }
    }
}
