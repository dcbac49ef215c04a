/*
 * Closes any running IxriNix processes, runs msiexec with basic UI on the MSI path in args[0] and
 * waits, then starts IxriNix.exe from the folder in args[1] and waits for it to exit.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace InstallRunnerProc
{
	class Program
	{
		static void Main(string[] args)
		{
			// With fewer than two arguments, args[1] throws only after the install has already
			// run.
			String msiFile = args[0];
			String arguments = String.Format("/qb /i \"{0}\"", msiFile);
			KillIxrinix();
			ProcessStartInfo psi = new ProcessStartInfo("msiexec.exe", arguments);
			Process msiExec = new Process { StartInfo = psi };
			msiExec.Start();
			msiExec.WaitForExit();
			RelaunchIxrinix(args[1]);
		}

		private static void RelaunchIxrinix(String installDir)
		{
			ProcessStartInfo psi = new ProcessStartInfo(Path.Combine(installDir, "IxriNix.exe"));
			Process ixrinix = new Process() { StartInfo = psi };
			ixrinix.Start();
			ixrinix.WaitForExit();
		}

		private static void KillIxrinix()
		{
			foreach (Process p in Process.GetProcessesByName("IxriNix"))
			{
				try
				{
					// An exception on one process is swallowed, so the remaining processes are
					// still stopped.
					p.Kill();
					p.WaitForExit();
				}
				catch (Exception)
				{
				}
			}
		}
	}
}
