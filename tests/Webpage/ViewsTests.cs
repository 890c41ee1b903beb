/*
 * Checks the web console's Razor views against the source tree. One test scans controller sources
 * with regexes to find the view name behind each View or PartialView call, then looks for that
 * .cshtml file. The other generates C# from every .cshtml with MVC's Razor host, set up from the
 * nearest Web.config's pages section, and compiles all of the views into one in-memory assembly.
 * That compilation runs in ViewCompiler inside a separate AppDomain, which is created, used and
 * unloaded within the test. Both tests use the web project folder, found once by walking up from
 * the base directory to the solution file.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.Mvc;
using System.Web.Mvc.Razor;
using System.Web.Razor;
using System.Xml.Linq;
using Microsoft.CSharp;
using Velvenor.ZenveVik.Management.Webpage;
using Xunit;

namespace Velvenor.ZenveVik.Tests.Webpage
{
    /// <summary>
    /// The web console's views: each View/PartialView its controllers return has its .cshtml (in
    /// the controller's folder or in Shared), and every .cshtml compiles with MVC 5's Razor host
    /// (the namespaces of its Views Web.config) against the console's assembly, as ASP.NET
    /// compiles them on first request.
    /// </summary>
    public class ViewsTests
    {
        private static readonly string WebRoot = FindWebRoot();

        [Fact]
        public void EveryViewAControllerReturnsExists()
        {
            var missing = new List<string>();
            foreach (var file in Directory.GetFiles(Path.Combine(WebRoot, "src"), "*Controller.cs", SearchOption.AllDirectories))
            {
                var source = File.ReadAllText(file);
                // The view folder is the file name without "Controller.cs", so
                // DeviceGroupController.cs is looked up under DeviceGroup.
                var controller = Path.GetFileName(file).Replace("Controller.cs", string.Empty);
                // Controllers whose path contains Areas/UserDevice use that area's Views folder;
                // all others use the root Views folder.
                var views = file.Contains(Path.Combine("Areas", "UserDevice")) ? Path.Combine(WebRoot, "Areas", "UserDevice", "Views") : Path.Combine(WebRoot, "Views");
                // String constants are collected so that View(SomeConst) resolves to the
                // constant's text; a constant name declared twice in one file makes ToDictionary
                // throw.
                var constants = Regex.Matches(source, "const [Ss]tring (\\w+)\\s*=\\s*\"(\\w+)\"").Cast<Match>()
                                     .ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value);
                string action = null;
                // The current action is the last "public ActionResult X(" line seen; methods with
                // any other return type don't change it.
                foreach (var line in source.Split('\n'))
                {
                    var method = Regex.Match(line, "public ActionResult (\\w+)\\(");
                    action = method.Success ? method.Groups[1].Value : action;
                    // Captures the first argument of View or PartialView after "return" or "=", up
                    // to a comma or closing parenthesis; View() captures an empty string.
                    var result = Regex.Match(line, "(?:return|=) (?:base\\.)?(?:View|PartialView)\\(([^,)]*)");
                    if (!result.Success)
                    {
                        continue;
                    }
                    var argument = result.Groups[1].Value.Trim();
                    // A quoted literal is used as written and a known constant by its value;
                    // anything else, such as an empty argument or a model variable, falls back to
                    // the action name, so "return PartialView(items);" inside Summary looks for
                    // Summary.cshtml.
                    var name = argument.StartsWith("\"") ? argument.Trim('"') : constants.ContainsKey(argument) ? constants[argument] : action;
                    if (!File.Exists(Path.Combine(views, controller, name + ".cshtml")) && !File.Exists(Path.Combine(views, "Shared", name + ".cshtml")))
                    {
                        missing.Add(controller + "/" + name);
                    }
                }
            }

            // Every missing controller/view pair is collected first, so one failure lists all of
            // them.
            Assert.Empty(missing);
        }

        /// <summary>
        /// Runs in an AppDomain of its own: the Razor host starts System.Web's configuration system,
        /// which would hide the test configuration's connection strings from the other tests.
        /// </summary>
        [Fact]
        public void EveryViewCompiles()
        {
            // The new domain copies this one's setup, so it resolves the same assemblies and
            // configuration file.
            var domain = AppDomain.CreateDomain("Views", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // ViewCompiler derives from MarshalByRefObject, so Compile runs inside the new
                // domain and only the string array comes back.
                var compiler = (ViewCompiler)domain.CreateInstanceAndUnwrap(typeof(ViewCompiler).Assembly.FullName, typeof(ViewCompiler).FullName);
                Assert.Empty(compiler.Compile(WebRoot));
            }
            finally
            {
                // Unloading in finally also drops the in-memory assembly and System.Web's
                // configuration state when an assertion fails.
                AppDomain.Unload(domain);
            }
        }

        /// <summary>
        /// Returns error texts; an empty array means every view parsed and the generated code
        /// compiled.
        /// </summary>
        public class ViewCompiler : MarshalByRefObject
        {
            public string[] Compile(string webRoot)
            {
                var units = new List<CodeCompileUnit>();
                var errors = new List<string>();
                foreach (var file in Directory.GetFiles(Path.Combine(webRoot, "Views"), "*.cshtml", SearchOption.AllDirectories)
                                              .Concat(Directory.GetFiles(Path.Combine(webRoot, "Areas"), "*.cshtml", SearchOption.AllDirectories)))
                {
                    // Directory.GetFiles returns paths under webRoot, so cutting that prefix turns
                    // C:\w\Views\Home\Index.cshtml under webRoot C:\w into
                    // ~/Views/Home/Index.cshtml.
                    var virtualPath = "~" + file.Substring(webRoot.Length).Replace('\\', '/');
                    var host = new MvcWebPageRazorHost(virtualPath, file);
                    var pages = ReadPagesConfig(file);
                    // The base class and imported namespaces come from the view's Web.config; a
                    // missing pageBaseType or namespace attribute makes .Value throw.
                    host.DefaultPageBaseClass = pages.Attribute("pageBaseType").Value;
                    foreach (var ns in pages.Descendants("add"))
                    {
                        host.NamespaceImports.Add(ns.Attribute("namespace").Value);
                    }

                    using (var reader = new StreamReader(file))
                    {
                        var generated = new RazorTemplateEngine(host).GenerateCode(reader, null, null, file);
                        errors.AddRange(generated.ParserErrors.Select(e => virtualPath + ": " + e));
                        units.Add(generated.GeneratedCode);
                    }
                }
                // Compilation is attempted only after every view has parsed; otherwise the parser
                // errors alone are reported.
                if (errors.Count > 0)
                {
                    return errors.ToArray();
                }
                var parameters = new CompilerParameters { GenerateInMemory = true };
                // Framework assemblies are named by file; the rest are located through a type that
                // each assembly defines.
                parameters.ReferencedAssemblies.AddRange(new[] { "System.dll", "System.Core.dll", "Microsoft.CSharp.dll", "System.ComponentModel.DataAnnotations.dll" });
                parameters.ReferencedAssemblies.AddRange(new[]
                {
                    typeof(System.Web.HttpContext), typeof(Controller), typeof(System.Web.WebPages.WebPageBase), typeof(System.Web.Helpers.Json),
                    typeof(RazorTemplateEngine), typeof(System.Web.Optimization.Styles), typeof(Kendo.Mvc.UI.TreeViewItemModel),
                    typeof(Velvenor.ActiveDirectory.Group), typeof(Velvenor.ZenveVik.Management.Common.IZenveVikServer), typeof(MvcApplication)
                }.Select(t => t.Assembly.Location).ToArray());
                // The pages' ApplicationInstance property is typed ASP.global_asax, the class ASP.NET
                // builds from Global.asax.
                units.Add(new CodeSnippetCompileUnit("namespace ASP { public class global_asax : " + typeof(MvcApplication).FullName + " { } }"));

                var results = new CSharpCodeProvider().CompileAssemblyFromDom(parameters, units.ToArray());

                // Warnings are dropped, and each error is reported as file(line): text.
                return results.Errors.Cast<CompilerError>().Where(e => !e.IsWarning).Select(e => e.FileName + "(" + e.Line + "): " + e.ErrorText).ToArray();
            }
        }

        /// <summary>
        /// The Razor pages section of the nearest Web.config above the view (the Views folder's).
        /// </summary>
        private static XElement ReadPagesConfig(string file)
        {
            var folder = Path.GetDirectoryName(file);
            // Walks up from the view's folder, so a view in Views/Home uses Views/Web.config; if
            // no Web.config exists, GetDirectoryName eventually returns null and Path.Combine
            // throws.
            while (!File.Exists(Path.Combine(folder, "Web.config")))
            {
                folder = Path.GetDirectoryName(folder);
            }
            // Reads the pages element under system.web.webPages.razor, which holds pageBaseType
            // and the namespace additions.
            return XDocument.Load(Path.Combine(folder, "Web.config")).Root.Element("system.web.webPages.razor").Element("pages");
        }

        private static string FindWebRoot()
        {
            var folder = AppDomain.CurrentDomain.BaseDirectory;
            // If no folder up to the root holds the solution file, GetDirectoryName returns null
            // and Path.Combine throws, failing the class's static initialization.
            while (!File.Exists(Path.Combine(folder, "Velvenor.ZenveVik.slnx")))
            {
                // BaseDirectory ends with a separator, and GetDirectoryName("C:\a\b\") returns
                // "C:\a\b", so without TrimEnd the first step would stay in the same folder.
                folder = Path.GetDirectoryName(folder.TrimEnd(Path.DirectorySeparatorChar));
            }
            // The web project folder sits next to the solution file.
            return Path.Combine(folder, "Velvenor.ZenveVik.Management.Webpage");
        }
    }
}
