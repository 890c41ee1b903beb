// Stand-in for System.Web.Optimization (ASP.NET Web Optimization), which is not served: bundles
// hold their files in Include order and are rendered as one plain tag per file, without
// combining or minifying.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;

namespace System.Web.Optimization
{
    /// <summary>
    /// Only Always is defined in this stub; the library's enum also has WhenEnabled and
    /// WhenDisabled, which limit an ignore pattern to optimized or unoptimized rendering.
    /// </summary>
    public enum OptimizationMode
    {
        Always
    }

    public class Bundle
    {
        private readonly List<string> files = new List<string>();

        public Bundle(string virtualPath)
        {
            Path = virtualPath;
        }

        internal string Path { get; private set; }

        internal IList<string> Files
        {
            get { return files; }
        }

        /// <summary>
        /// Paths are stored as written; the library expands the {version} token and '*' wildcards
        /// in them, which this stub does not, so such a path renders only if a file of that literal
        /// name is found.
        /// </summary>
        public virtual Bundle Include(params string[] virtualPaths)
        {
            files.AddRange(virtualPaths);
            return this;
        }
    }

    public class ScriptBundle : Bundle
    {
        public ScriptBundle(string virtualPath) : base(virtualPath)
        {
        }
    }

    public class StyleBundle : Bundle
    {
        public StyleBundle(string virtualPath) : base(virtualPath)
        {
        }
    }

    /// <summary>
    /// File name patterns ("*.debug.js") left out of every bundle.
    /// </summary>
    public class IgnoreList
    {
        private readonly List<Regex> patterns = new List<Regex>();

        public void Clear()
        {
            patterns.Clear();
        }

        public void Ignore(string item)
        {
            Ignore(item, OptimizationMode.Always);
        }

        /// <summary>
        /// The mode is ignored here, so every pattern applies in all cases.
        /// </summary>
        public void Ignore(string item, OptimizationMode mode)
        {
            patterns.Add(new Regex("^" + Regex.Escape(item).Replace("\\*", ".*") + "$", RegexOptions.IgnoreCase));
        }

        internal bool IsIgnored(string virtualPath)
        {
            var fileName = virtualPath.Substring(virtualPath.LastIndexOf('/') + 1);
            return patterns.Any(p => p.IsMatch(fileName));
        }
    }

    /// <summary>
    /// Bundles by virtual path; adding a path again replaces the earlier bundle.
    /// </summary>
    public class BundleCollection
    {
        private readonly List<Bundle> bundles = new List<Bundle>();

        public BundleCollection()
        {
            IgnoreList = new IgnoreList();
        }

        public IgnoreList IgnoreList { get; private set; }

        public void Add(Bundle bundle)
        {
            bundles.RemoveAll(b => string.Equals(b.Path, bundle.Path, StringComparison.OrdinalIgnoreCase));
            bundles.Add(bundle);
        }

        internal Bundle GetBundleFor(string virtualPath)
        {
            return bundles.FirstOrDefault(b => string.Equals(b.Path, virtualPath, StringComparison.OrdinalIgnoreCase));
        }
    }

    public static class BundleTable
    {
        private static readonly BundleCollection bundles = new BundleCollection();

        public static BundleCollection Bundles
        {
            get { return bundles; }
        }
    }

    public static class Styles
    {
        public static IHtmlString Render(params string[] paths)
        {
            return Renderer.Render(paths, Tag);
        }

        internal static string Tag(string url)
        {
            return "<link href=\"" + HttpUtility.HtmlAttributeEncode(url) + "\" rel=\"stylesheet\"/>";
        }
    }

    internal static class Renderer
    {
        /// <summary>
        /// A bundle path gives a tag for each of its files that exists and is not on the ignore
        /// list; any other path gives a tag for itself.
        /// </summary>
        internal static IHtmlString Render(string[] paths, Func<string, string> tag)
        {
            var html = new StringBuilder();
            foreach (var path in paths)
            {
                var bundle = BundleTable.Bundles.GetBundleFor(path);
                var files = bundle == null
                    ? new[] { path }
                    : bundle.Files.Where(f => !BundleTable.Bundles.IgnoreList.IsIgnored(f) && FileExists(f));
                foreach (var file in files)
                {
                    html.AppendLine(tag(ToUrl(file)));
                }
            }
            return new HtmlString(html.ToString());
        }

        private static bool FileExists(string virtualPath)
        {
            return HostingEnvironment.VirtualPathProvider == null || HostingEnvironment.VirtualPathProvider.FileExists(virtualPath);
        }

        private static string ToUrl(string virtualPath)
        {
            if (!virtualPath.StartsWith("~/"))
            {
                return virtualPath;
            }
            var appPath = HttpRuntime.AppDomainAppVirtualPath ?? "/";
            return appPath.TrimEnd('/') + virtualPath.Substring(1);
        }
    }
}
