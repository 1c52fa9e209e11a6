/*
 * Registers, checks and removes a custom URI scheme under HKEY_CLASSES_ROOT so the shell starts an
 * executable for links of that scheme. AppUriScheme carries the name, label, executable path and
 * extra argument that RegisterUriScheme writes.
 */
using System;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Security.Principal;
using Microsoft.Win32;

namespace LordeVo {
	internal class AppUriSchemeManager
	{
		/// <summary>
		/// An empty value name addresses a registry key's default value.
		/// </summary>
		private const String DEFAULT_KEY = "";

		public Boolean IsUriSchemeRegistered(String uri)
		{
			RegistryKey rkRoot = Registry.ClassesRoot;
			using (RegistryKey rkLookUp = rkRoot.OpenSubKey(uri))
			{
				return rkLookUp != null;
			}
		}

		

		public void RegisterUriScheme(AppUriScheme scheme)
		{
			// An existing key is left as it is, even if its command points to another executable.
			if (IsUriSchemeRegistered(scheme.Uri))
			{
				return;
			}

			RegistryKey rkAppId = Registry.ClassesRoot.CreateSubKey(scheme.Uri);
			rkAppId.SetValue(DEFAULT_KEY, String.Format("URL:{0} {1}", scheme.Uri, scheme.DisplayText));
			// This empty value is what marks the key as a URL protocol handler.
			rkAppId.SetValue("URL Protocol", String.Empty);
			
			rkAppId.CreateSubKey("DefaultIcon").SetValue(DEFAULT_KEY, String.Format("\"{0}\",1", scheme.AppExecutableFilePath));
			// The command passes the custom argument first and %1, the whole invoked URI, second,
			// each quoted.
			rkAppId.CreateSubKey("shell").CreateSubKey("open").CreateSubKey("command").SetValue(DEFAULT_KEY, String.Format("\"{0}\" \"{1}\" \"%1\"", scheme.AppExecutableFilePath, scheme.OpenCommandCustomArg));
		}

		
		public void UnregisterUriScheme(string uri)
		{
			// Throws if the key does not exist.
			Registry.ClassesRoot.DeleteSubKeyTree(uri);
		}
		

		public class AppUriScheme
		{
			public string Uri { get; private set; }
			public string DisplayText { get; private set; }
			public string AppExecutableFilePath { get; private set; }
			public string OpenCommandCustomArg { get; private set; }

			public AppUriScheme(string uri, string displayText, string appExecutableFilePath, string openCommandCustomArg)
			{
				Uri = uri;
				DisplayText = displayText;
				AppExecutableFilePath = appExecutableFilePath;
				OpenCommandCustomArg = openCommandCustomArg;
			}
		}
	}
}
