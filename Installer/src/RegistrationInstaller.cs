/*
 * Installs runtime redistributables and then opens a welcome page during setup. Install runs the
 * base install, then launches two executables that sit next to this assembly, each quietly and
 * waiting for it to exit, and finally starts whatever the WelcomePage parameter names. Any failure
 * in these extra steps is swallowed, so setup carries on.
 */
using System.Diagnostics;
using System.Reflection;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;

/// <summary>
/// RunInstaller(true) lets installer tooling find and run this class.
/// </summary>
[RunInstaller(true)]
public class RegistrationInstaller : Installer
{
    public override void Install(IDictionary stateSaver)
    {
        //Call Microsoft Visual C++ Runtime Installer
        base.Install(stateSaver);
        // The x86 run finishes before the x64 run starts, because each helper blocks on
        // WaitForExit.
        InstallCPlusPlusx86Runtime();
        InstallCPlusPlusx64Runtime();
        WelcomePage();
    }

    private void InstallCPlusPlusx86Runtime()
    {
        try
        {
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.CreateNoWindow = false;
            startInfo.UseShellExecute = false;
            // The executable is found in the directory that holds this assembly, not in the
            // current directory.
            startInfo.FileName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + Path.DirectorySeparatorChar + "vcredist_x86.exe";
            startInfo.WorkingDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            startInfo.Arguments = "/install /quiet";

            try
            {
                using (Process process = Process.Start(startInfo))
                {
                    // Blocks until the redistributable exits, and its exit code is not checked.
                    process.WaitForExit();
                }
            }
            catch
            {
            }
        }
        catch
        {
        }
    }
    private void InstallCPlusPlusx64Runtime()
    {
        try
        {
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.CreateNoWindow = false;
            startInfo.UseShellExecute = false;
            startInfo.FileName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + Path.DirectorySeparatorChar + "vcredist_x64.exe";
            startInfo.WorkingDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            startInfo.Arguments = "/install /quiet";

            try
            {
                using (Process process = Process.Start(startInfo))
                {
                    process.WaitForExit();
                }
            }
            catch
            {
            }
        }
        catch
        {
        }
    }

    private void WelcomePage()
    {
        try
        {
            // If the WelcomePage parameter is missing, the lookup gives null and Process.Start
            // throws, which the empty catch absorbs.
            Process.Start(Context.Parameters["WelcomePage"]);
        }
        catch
        {
        }
    }
}
