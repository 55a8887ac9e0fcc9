/*
 * Reads the source text of VXUnitGroup.xaml.cs, found relative to this test file, and collects
 * each PNG path it loads through a component pack URI. Each path, lower-cased, must be an entry
 * name in the MelraRel.g.resources bundle inside MelraRel.dll.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Xunit;

namespace MelraRel.Tests
{
    public class UnitImageTests
    {
        // VXUnitGroup's images ("/MelraRel;component/Resources/X.png") are looked up, lower-cased,
        // in MelraRel.g.resources; a missing one leaves VxImage.Source null and the layout throws.
        [Fact]
        public void EveryUnitImageTheCodeLoadsIsAResource()
        {
            // Here() returns this file's path as the compiler records it, so the relative path to
            // the source does not depend on the working directory.
            var code = File.ReadAllText(Path.Combine(Path.GetDirectoryName(Here()), "../../012_MelraRel/src/VXUnitGroup.xaml.cs"));
            // Paths are lower-cased and made distinct so that they can be compared with the
            // resource entry names.
            var used = Regex.Matches(code, @"/MelraRel;component/(Resources/[\w\-]+\.png)").Select(m => m.Groups[1].Value.ToLowerInvariant()).Distinct().ToList();

            var asm = Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, "MelraRel.dll"));
            using var reader = new ResourceReader(asm.GetManifestResourceStream("MelraRel.g.resources"));
            var names = reader.Cast<DictionaryEntry>().Select(e => (string)e.Key).ToList();

            // Pinning the count makes the test fail if the pattern quietly matches fewer images
            // than the code loads.
            Assert.Equal(31, used.Count);
            Assert.All(used, n => Assert.Contains(n, names));
        }

        /// <summary>
        /// The default value is replaced by CallerFilePath at each call site, so callers pass
        /// nothing.
        /// </summary>
        private static string Here([CallerFilePath] string path = "") => path;
    }
}
