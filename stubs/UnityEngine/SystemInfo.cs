// Stand-in for Unity's SystemInfo: the operating system, processor and memory of this machine; no graphics device.
using System;
using System.IO;

namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string operatingSystem
		{
			get { return Environment.OSVersion.ToString(); }
		}

		public static string processorType
		{
			get { return ProcInfo("/proc/cpuinfo", "model name") ?? Environment.ProcessorCount + " cores"; }
		}

		public static int systemMemorySize
		{
			get
			{
				string kB = ProcInfo("/proc/meminfo", "MemTotal");
				// Without /proc/meminfo this stub gives 0, where Unity reports the machine's
				// memory.
				return kB == null ? 0 : (int)(long.Parse(kB.Split(' ')[0]) / 1024);
			}
		}

		public static string graphicsDeviceName
		{
			get { return "Null Device"; }
		}

		public static int graphicsMemorySize
		{
			get { return 0; }
		}

		public static int graphicsShaderLevel
		{
			get { return 0; }
		}

		private static string ProcInfo(string file, string key)
		{
			if (File.Exists(file))
			{
				foreach (string line in File.ReadAllLines(file))
				{
					if (line.StartsWith(key))
					{
						return line.Substring(line.IndexOf(':') + 1).Trim();
					}
				}
			}
			return null;
		}
	}
}
