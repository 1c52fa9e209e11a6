/*
 * Registers a custom URI scheme under HKEY_CLASSES_ROOT so the shell starts a given executable
 * with a fixed extra argument plus the invoked URI, checks whether a scheme's key exists, and
 * deletes it. RegisterUriScheme calls IsUriSchemeRegistered first, so an existing key is left as
 * it is.
 */
using System;

using Microsoft.Win32;

namespace DorsaVo
{
	class AppUriSchemeManager
	{
        #region Attributes

        private const string DEFAULT_KEY = "";

        #endregion
        #region AppUriScheme

        public class AppUriScheme
        {
            public string Uri { get; private set; }
            public string DisplayText { get; private set; }
            public string AppExecutableFilePath { get; private set; }
            public string OpenCommandCustomArg { get; private set; }

            public AppUriScheme( string uri, string displayText, string appExecutableFilePath, string openCommandCustomArg ) 
            {
                this.Uri = uri;
                this.DisplayText = displayText;
                this.AppExecutableFilePath = appExecutableFilePath;
                this.OpenCommandCustomArg = openCommandCustomArg;
            }
        }

        #endregion
        #region Methods

        public bool IsUriSchemeRegistered(string uri) 
        {
            // OpenSubKey returns null when no key with that name exists.
            using ( RegistryKey hKey = Registry.ClassesRoot.OpenSubKey( uri ) ) 
            {
                return hKey != null;
            }
        }

        public void RegisterUriScheme( AppUriScheme scheme ) 
        {
            // To change an existing registration, call UnregisterUriScheme first.
            if (IsUriSchemeRegistered(scheme.Uri)) 
				return;
            
			RegistryKey hKey = Registry.ClassesRoot.CreateSubKey( scheme.Uri );
            hKey.SetValue( DEFAULT_KEY, string.Format( "URL:{0} {1}", scheme.Uri, scheme.DisplayText ) );
            // This value is what marks the key as a URL protocol handler for the shell.
            hKey.SetValue( "URL Protocol", string.Empty);

            RegistryKey hDefaultIcon = hKey.CreateSubKey("DefaultIcon");
            hDefaultIcon.SetValue( DEFAULT_KEY, string.Format( "\"{0}\",1", scheme.AppExecutableFilePath ) );

            RegistryKey hOpenCommand = hKey.CreateSubKey( "shell" ).CreateSubKey( "open" ).CreateSubKey( "command" );
			// Example: with executable C:\a.exe and argument -x, the command becomes "C:\a.exe"
			// "-x" "%1", and the shell replaces %1 with the full invoked URI.
			hOpenCommand.SetValue( DEFAULT_KEY, string.Format( "\"{0}\" \"{1}\" \"%1\"", scheme.AppExecutableFilePath, scheme.OpenCommandCustomArg ) );
        }

		public void UnregisterUriScheme( string uri )
		{
            // DeleteSubKeyTree throws ArgumentException when the key is absent, so check
            // IsUriSchemeRegistered first if that can happen.
            Registry.ClassesRoot.DeleteSubKeyTree( uri );
		}
		#endregion
	}
}
