/*
 * Writes a programData.xml with a scripts folder into a new temporary directory and reads it back
 * through DatabaseToolConfigurationManager. One test checks that versions are sorted, that the
 * create script is split into batches and that revision paths are resolved. The theory checks that
 * files violating the schema are refused.
 */
using System.Configuration;
using System.IO;
using System.Linq;
using Velvenor.Util.DatabaseTool.Library;
using Xunit;

namespace Velvenor.ZenveVik.Tests.Libraries
{
    public class DatabaseToolConfigurationTests
    {
        /// <summary>
        /// The namespace the root element must declare; the second theory case leaves it out.
        /// </summary>
        private const string Ns = "http://tempuri.org/ProgramDataSchema.xsd";
        private const string Versions = "<versions><version number=\"1.0\"><revisions><revision number=\"2\" updateScript=\"r2.sql\" /></revisions></version></versions>";

        /// <summary>
        /// Each call makes a new random directory, so tests share no files; the returned path is
        /// the XML file whose folder the rootPath "scripts" is resolved against.
        /// </summary>
        private static string WriteSetup(string programData)
        {
            var dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(dir, "scripts"));
            // The separators differ in case, surrounding spaces and line endings (CRLF, then LF),
            // and "Gordon" contains "go" inside a word.
            File.WriteAllText(Path.Combine(dir, "scripts", "create.sql"), "CREATE TABLE Category (LogonName NVARCHAR(50))\r\n  go \r\nINSERT INTO Category VALUES ('Gordon')\nGO\n");
            File.WriteAllText(Path.Combine(dir, "scripts", "r2.sql"), "UPDATE Revision SET RevisionNumber = 2\n");
            File.WriteAllText(Path.Combine(dir, "scripts", "r3.sql"), "UPDATE Revision SET RevisionNumber = 3\n");
            var file = Path.Combine(dir, "programData.xml");
            File.WriteAllText(file, programData);
            return file;
        }

        [Fact]
        public void ReadsConfigurationWithVersionsSortedAndScriptsLoaded()
        {
            // Version 2.0 is listed before 1.0 so that the sorting shows.
            var file = WriteSetup(
                "<programData xmlns=\"" + Ns + "\" applicationName=\"ZenveVik\" rootPath=\"scripts\" createScript=\"create.sql\">" +
                "<versions>" +
                "<version number=\"2.0\"><revisions><revision number=\"3\" updateScript=\"r3.sql\" /></revisions></version>" +
                "<version number=\"1.0\"><revisions><revision number=\"2\" updateScript=\"r2.sql\" /></revisions></version>" +
                "</versions></programData>");

            var config = new DatabaseToolConfigurationManager().GetConfiguration(file);

            Assert.Equal(new[] { "1.0", "2.0" }, config.Versions.Select(v => v.Number));
            // Batches end at lines holding only GO; words containing "go" stay whole.
            Assert.Equal(new[] { "CREATE TABLE Category (LogonName NVARCHAR(50))", "INSERT INTO Category VALUES ('Gordon')" }, config.CreateScriptContent.Select(b => b.Trim()));
            var revision = config.GetLatestVersion().GetLatestRevision();
            Assert.Equal(3u, revision.Number);
            // The script path is built from the XML file's folder, the rootPath and the
            // updateScript name.
            Assert.Equal(Path.Combine(Path.GetDirectoryName(file), "scripts", "r3.sql"), revision.UpdateScriptPath);
            // A script without GO lines yields a single batch.
            Assert.Contains("RevisionNumber = 3", revision.UpdateScriptContent.Single());
        }

        /// <summary>
        /// First case: the revision number "two" is not a number; second case: the root element
        /// lacks the namespace.
        /// </summary>
        [Theory]
        // Each file passes the code's own checks (a version to read) and breaks only the schema.
        [InlineData("<programData xmlns=\"" + Ns + "\" rootPath=\"scripts\" createScript=\"create.sql\"><versions><version number=\"1.0\"><revisions><revision number=\"two\" updateScript=\"r2.sql\" /></revisions></version></versions></programData>")]
        [InlineData("<programData rootPath=\"scripts\" createScript=\"create.sql\">" + Versions + "</programData>")]
        public void RefusesFileThatBreaksTheSchema(string programData)
        {
            var file = WriteSetup(programData);

            // Schema failures surface as ConfigurationErrorsException.
            Assert.Throws<ConfigurationErrorsException>(() => new DatabaseToolConfigurationManager().GetConfiguration(file));
        }
    }
}
