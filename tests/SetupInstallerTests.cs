/*
 * Drives SetupInstaller the way an installer host would, by filling its InstallContext with
 * name/value parameters, then reads HKEY_CLASSES_ROOT back to check the file associations. The
 * static constructor points Mono's registry at a random temp folder, and the instance constructor
 * removes every key the tests touch so that each test starts empty.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace SetupAction
{
	public class SetupInstallerTests
	{
		static SetupInstallerTests()
		{
			// Mono keeps HKEY_CLASSES_ROOT in files under MONO_REGISTRY_PATH: never the machine's own.
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
		}

		public SetupInstallerTests()
		{
			foreach(string key in new string[] {".txt", ".jar", ".umd", ".pdf", ".tbookmark", "RENVETRO Reader", "RENVETROReader"})
			{
				// Passing false skips keys that don't exist instead of throwing, so cleanup works
				// on a fresh registry.
				Registry.ClassesRoot.DeleteSubKeyTree(key, false);
			}
		}

		static object Value(string key)
		{
			RegistryKey reg = Registry.ClassesRoot.OpenSubKey(key);
			// This reads the key's default value, and a missing key yields null.
			return reg == null ? null : reg.GetValue("");
		}

		static SetupInstaller Installer(params string[] pairs)
		{
			SetupInstaller installer = new SetupInstaller();
			installer.Context = new InstallContext();
			// The pairs alternate between name and value, so ("IsTXT","1","TargetDir","/x/") sets
			// two parameters.
			for(int i = 0; i < pairs.Length; i += 2)
			{
				installer.Context.Parameters[pairs[i]] = pairs[i+1];
			}
			return installer;
		}

		[Fact]
		public void InstallAssociatesChosenTypesAndBookmark()
		{
			Installer("IsTXT", "1", "IsJAR", "0", "IsUMD", "1", "IsPDF", "1", "TargetDir", "/opt/My Reader/").Install(new Hashtable());
			// The path and %1 are each quoted, so the space in "/opt/My Reader/" stays inside one
			// argument.
			string command = "\"/opt/My Reader/RENVETRO Reader.exe\" \"%1\"";
			Assert.Equal("RENVETRO Reader", Value(".txt"));
			Assert.Equal("文本文档", Value("RENVETRO Reader"));
			Assert.Equal(command, Value(@"RENVETRO Reader\shell\open\command"));
			Assert.Equal("RENVETROReader", Value(".umd"));
			Assert.Equal("RENVETROReader", Value(".pdf"));
			Assert.Equal("RENVETROReader", Value(".tbookmark"));
			Assert.Equal(command, Value(@"RENVETROReader\shell\open\command"));
			// Because IsJAR is "0", no .jar key is written.
			Assert.Null(Registry.ClassesRoot.OpenSubKey(".jar"));
		}

		[Fact]
		public void InstallWithoutAParameterThrowsBeforeAssociating()
		{
			SetupInstaller installer = Installer("IsTXT", "1", "IsJAR", "1", "IsUMD", "1", "IsPDF", "1");
			// With no TargetDir, Install throws, and the asserts below require that nothing was
			// associated first.
			Assert.Throws<NullReferenceException>(() => installer.Install(new Hashtable()));
			Assert.Null(Registry.ClassesRoot.OpenSubKey(".txt"));
			Assert.Null(Registry.ClassesRoot.OpenSubKey(".tbookmark"));
		}

		[Fact]
		public void AfterInstallCompletesWithoutABrowser()
		{
			SetupInstaller installer = Installer("IsTXT", "0", "IsJAR", "0", "IsUMD", "0", "IsPDF", "0", "TargetDir", "/opt/Reader/");
			bool raised = false;
			installer.AfterInstall += (sender, e) => raised = true;
			installer.Install(new Hashtable());
			Assert.True(raised);
		}

		[Fact]
		public void SaveRegWritesFilenameForTxtOnANewInstaller()
		{
			// SaveReg needs no Context: .txt maps to "RENVETRO Reader".
			new SetupInstaller().SaveReg("/opt/Reader/app.exe", ".txt");
			Assert.Equal("\"/opt/Reader/app.exe\" \"%1\"", Value(@"RENVETRO Reader\shell\open\command"));
		}

		[Fact]
		public void SaveRegReplacesAnEarlierAssociation()
		{
			Registry.ClassesRoot.CreateSubKey(".pdf").SetValue("", "OtherReader");
			Registry.ClassesRoot.CreateSubKey(@"RENVETROReader\stale");
			Registry.ClassesRoot.CreateSubKey(@"RENVETROReader\shell\open\command").SetValue("", "old");
			new SetupInstaller().SaveReg("/new/app.exe", ".pdf");
			Assert.Equal("RENVETROReader", Value(".pdf"));
			// Only "shell" may remain, so the stale subkey must be gone and the old value
			// overwritten.
			Assert.Equal(new string[] {"shell"}, Registry.ClassesRoot.OpenSubKey("RENVETROReader").GetSubKeyNames());
			Assert.Equal("\"/new/app.exe\" \"%1\"", Value(@"RENVETROReader\shell\open\command"));
		}
	}
}
