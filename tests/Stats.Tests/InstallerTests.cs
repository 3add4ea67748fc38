using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace Stats.Tests
{
    public class InstallerTests
    {
        // Installs a copy of the built installer through Mono's InstallUtil; the stand-ins log each run.
        [Theory]
        [InlineData(true, new[] { "vcredist_x86.exe /install /quiet", "vcredist_x64.exe /install /quiet" })]
        // A missing x86 runtime installer is caught: x64 still runs and the install completes.
        [InlineData(false, new[] { "vcredist_x64.exe /install /quiet" })]
        public void InstallRunsRuntimeInstallersInOrder(bool withX86, string[] expected)
        {
            string built = typeof(InstallerTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "InstallerDir").Value;
            string dir = Directory.CreateTempSubdirectory("installer").FullName;
            foreach (string file in Directory.GetFiles(built))
                File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
            if (!withX86)
                File.Delete(Path.Combine(dir, "vcredist_x86.exe"));

            // InstallUtil reads an argument starting with '/' as an option, so the DLL is named relative to its folder.
            var start = new ProcessStartInfo("mono", "/usr/lib/mono/4.5/installutil.exe Installer.dll") { WorkingDirectory = dir, RedirectStandardOutput = true };
            string output;
            using (Process host = Process.Start(start))
            {
                output = host.StandardOutput.ReadToEnd();
                host.WaitForExit();
            }
            string[] log = File.ReadAllLines(Path.Combine(dir, "vcredist.log"));
            Directory.Delete(dir, true);

            Assert.Equal(expected, log);
            // The host exits 0 even after a rollback; OnAfterInstall is printed only once Install has returned.
            Assert.Contains("OnAfterInstall", output);
            Assert.DoesNotContain("Rollback", output);
        }
    }
}
