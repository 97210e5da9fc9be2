/*
 * Runs a PowerShell script from a package folder in a hidden window and returns the script's exit
 * code, with one running instance per package root. A text file beside the executable can redirect
 * the root. A mutex named from a hash of the lowercased root blocks a second launch. Errors become
 * a message box, except in check mode.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;

internal static class Launcher
{
    [STAThread]
    private static int Main(string[] args)
    {
        // The check mode applies only when "--check" is the sole argument; it just confirms the
        // script exists, returning 0, or 1 on any error, without any dialog.
        var check = args.Length == 1 && args[0] == "--check";
        try
        {
            var root = AppDomain.CurrentDomain.BaseDirectory;
            var rootFile = Path.Combine(root, "tool-root.txt");
            // The file's trimmed text is resolved against the executable folder, so ".." makes
            // root the parent folder.
            if (File.Exists(rootFile)) root = Path.GetFullPath(Path.Combine(root, File.ReadAllText(rootFile).Trim()));
            var script = Path.Combine(root, "pc", "Start-Cafe-au-Lait.ps1");
            if (!File.Exists(script)) throw new FileNotFoundException("Cafe au Lait's PC component is missing. Keep the package together.");
            if (check)
            {
                return 0;
            }

            var psi = new ProcessStartInfo
            {
                FileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "System32", "WindowsPowerShell", "v1.0", "powershell.exe"),
                Arguments = "-NoProfile -ExecutionPolicy Bypass -STA -File \"" + script + "\"",
                WorkingDirectory = root,
                UseShellExecute = false,
                CreateNoWindow = true
            };

            string hash;
            // Lowercasing gives roots that differ only in case the same mutex name, and the hex
            // digest keeps path separators out of it.
            using (var sha = SHA256.Create()) hash = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(root.ToLowerInvariant()))).Replace("-", "");
            bool created;
            using (var mutex = new Mutex(true, "Local\\CafeAuLait-" + hash, out created))
            {
                if (!created)
                {
                    MessageBox.Show("Cafe au Lait is already open for this setup package.", "Cafe au Lait");
                    return 0;
                }
                try
                {
                    using (var process = Process.Start(psi))
                    {
                        process.WaitForExit();
                        return process.ExitCode;
                    }
                }
                finally
                {
                    // Release runs only when this process created and owns the mutex, because the
                    // other branch has already returned.
                    mutex.ReleaseMutex();
                }
            }
        }
        catch (Exception error)
        {
            if (!check)
            {
                MessageBox.Show(error.Message, "Cafe au Lait", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return 1;
        }
    }
}
