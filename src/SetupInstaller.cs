using System.Diagnostics;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using Microsoft.Win32;

namespace SetupAction
{
	[RunInstaller(true)]
	public class SetupInstaller :  Installer
	{
		private System.ComponentModel.IContainer components;
		public string softpath=string.Empty;
		public string targetdir=string.Empty;
		private bool afterinstalled=false;
		public SetupInstaller()
		{
			// This call is required by the Designer.
			InitializeComponent();
		}
		protected override void OnAfterInstall(IDictionary savedState)
		{
			afterinstalled=true;
			// A failure to open the browser is ignored, so installation still completes.
			try
			{
				System.Diagnostics.Process.Start("http://reader-site.example/plugin/setup.aspx?ver=3.1");
			}
			catch
			{}
			
			base.OnAfterInstall (savedState);
		} 
		public override void Install(IDictionary stateSaver)
		{
			// Each of these parameters must be supplied, or ToString throws on the null lookup.
			// Only "1" selects a type.
			string istxt=this.Context.Parameters["IsTXT"].ToString();
			string isjar=this.Context.Parameters["IsJAR"].ToString();
			string isumd=this.Context.Parameters["IsUMD"].ToString();
			string ispdf=this.Context.Parameters["IsPDF"].ToString();
			// TargetDir is joined without a separator, so it must already end with one.
			softpath=this.Context.Parameters["TargetDir"].ToString()+"RENVETRO Reader.exe";
			targetdir=this.Context.Parameters["TargetDir"].ToString();

			if(istxt=="1")
			{
				SaveReg(softpath,".txt");
			}
			if(isjar=="1")
			{
				SaveReg(softpath,".jar");
			}
			if(isumd=="1")
			{
				SaveReg(softpath,".umd");
			}
			if(ispdf=="1")
			{
				SaveReg(softpath,".pdf");
			}
			// The bookmark type is registered whatever the user picked.
			SaveReg(softpath,".tbookmark");

			base.Install(stateSaver);
			// Mono's Installer.Install raises no events: the after-install step starts here when it has not run.
			if(!afterinstalled)
			{
				OnAfterInstall(stateSaver);
			}
		}

		public void SaveReg(string Filename,string FileTypeName)
		{
			if (FileTypeName == ".txt")
			{
				string ExeName = "RENVETRO Reader";
				string Description = "文本文档";

				RegistryKey reg = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(ExeName);
                reg.SetValue("",Description);
                reg = CloseParent(reg,reg.CreateSubKey("shell"));
                reg = CloseParent(reg,reg.CreateSubKey("open"));
                reg = CloseParent(reg,reg.CreateSubKey("command"));
                reg.SetValue("","\"" + Filename + "\" \"%1\"");

				// The .txt branch points .txt at the ProgID "RENVETRO Reader", with a space; the
				// other types use "RENVETROReader".
				reg= CloseParent(reg,Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(FileTypeName));
				reg.SetValue("","RENVETRO Reader");
				reg.Close();
			}
			else
			{
				RegistryKey reg = Registry.ClassesRoot.OpenSubKey("",true);
				RegistryKey regitem = reg.OpenSubKey(FileTypeName, true);
				if (regitem != null)
				{
					regitem.SetValue("", "RENVETROReader");
				}
				else
				{
					reg.CreateSubKey(FileTypeName).Close();
					regitem = reg.OpenSubKey(FileTypeName, true);
					regitem.SetValue("", "RENVETROReader");
				}
				regitem.Close();

				RegistryKey reg2 = reg.OpenSubKey("RENVETROReader", true);
				if (reg2 != null)
				{
					// Any existing RENVETROReader key is removed first, so each call rebuilds its
					// shell\open\command tree from scratch.
					reg2.Close();
					reg.DeleteSubKeyTree("RENVETROReader");
				}
				// 执行关联
				reg.CreateSubKey("RENVETROReader").Close();
				reg2 = reg.OpenSubKey("RENVETROReader", true);
				reg2.CreateSubKey("shell").Close();
				reg2 = CloseParent(reg2,reg2.OpenSubKey("shell", true));
				reg2.CreateSubKey("open").Close();
				reg2 = CloseParent(reg2,reg2.OpenSubKey("open", true));
				reg2.CreateSubKey("command").Close();
				reg2 = CloseParent(reg2,reg2.OpenSubKey("command", true));
				// The quotes keep paths with spaces intact, and %1 receives the opened file's
				// path.
				string Filepath = "\"" + Filename + "\" \"%1\"";
				reg2.SetValue("", Filepath);
				reg2.Close();
				reg.Close();
			}
		}

		// Closes a key once the key opened under it is in hand, and hands that one on.
		private static RegistryKey CloseParent(RegistryKey parent,RegistryKey child)
		{
			parent.Close();
			return child;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components=new System.ComponentModel.Container();
		} 
		#endregion
	}
}
