// The engine stand-in (UnityEngine): what the engine tells of the device, answered from this machine.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class SystemInfo
    {
        private static string uniqueId;

        // A stable id for this machine: a hash of its machine id (or, failing that, its name), as the engine gives on desktops.
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (uniqueId == null)
                {
                    string source = null;
                    try { if (File.Exists("/etc/machine-id")) source = File.ReadAllText("/etc/machine-id").Trim(); }
                    catch (Exception) { }
                    if (string.IsNullOrEmpty(source)) source = Environment.MachineName;
                    using (SHA1 sha = SHA1.Create())
                    {
                        StringBuilder sb = new StringBuilder();
                        foreach (byte b in sha.ComputeHash(Encoding.UTF8.GetBytes(source))) sb.Append(b.ToString("x2"));
                        uniqueId = sb.ToString();
                    }
                }
                return uniqueId;
            }
        }

        public static string deviceName { get { return Environment.MachineName; } }
        public static string deviceModel { get { return "PC"; } }
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static string processorType { get { return RuntimeInformation.ProcessArchitecture.ToString(); } }

        // Megabytes of memory of this machine.
        public static int systemMemorySize
        {
            get
            {
                try
                {
                    foreach (string line in File.ReadAllLines("/proc/meminfo"))
                        if (line.StartsWith("MemTotal:"))
                            return (int)(long.Parse(line.Substring(9).Trim().Split(' ')[0]) / 1024);
                }
                catch (Exception) { }
                return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
            }
        }

        // No graphics device renders here: the engine's answers when it runs without one.
        public static string graphicsDeviceName { get { return "Null Device"; } }
        public static int graphicsDeviceID { get { return 0; } }
        public static int graphicsMemorySize { get { return 0; } }
        public static bool supportsRenderTextures { get { return true; } }
    }
}
