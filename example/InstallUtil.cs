// Stands in for the setup's host (Windows Installer, or InstallUtil): it hands the
// /Name=Value arguments to SetupInstaller in Context.Parameters, as given, and calls Install.
using System.Collections;
using System.Configuration.Install;

namespace SetupAction
{
	public class InstallUtil
	{
		public static void Main(string[] args)
		{
			SetupInstaller installer=new SetupInstaller();
			installer.Context=new InstallContext();
			foreach(string arg in args)
			{
				int eq=arg.IndexOf('=');
				installer.Context.Parameters[arg.Substring(1,eq-1)]=arg.Substring(eq+1);
			}
			installer.Install(new Hashtable());
		}
	}
}
