/*
 * Stores and checks a license made of a username and a password that must equal the lower-cased
 * MD5 hash of the username placed between two fixed salts. LoadLicense reads the username,
 * password and disabled flag from PersistentVariableHandler under the assembly GUID. A missing
 * username or password yields an empty, invalid license, and a missing flag defaults to false.
 * Every constructor funnels into the three-argument one, which lower-cases the password and fixes
 * validity at creation, and Save writes the same three keys back.
 */
using System;
using BelnoRo.Core;

namespace BelnoRo.Logic.Measurement
{
    public class ProfileLicense
    {
        private const string PostUsernameSalt = "POST_USERNAME_SALT_PLACEHOLDER";
        private const string PreUsernameSalt = "PRE_USERNAME_SALT_PLACEHOLDER";

        private const string ProfileUsername = "ProfileUserName";
        private const string ProfilePassword = "ProfilePassword";
        private const string ProfileDisabled = "ProfileDisabled";

        /// <summary>
        /// The check is strictly greater, so a 10-character username fails and an 11-character one
        /// can pass.
        /// </summary>
        private const int MinimumUsernameLength = 10;

        #region Variables

        private readonly string _username;
        private readonly string _password;
        private bool _disabled;

        private bool _valid;

        #endregion

        /// <summary>
        /// Only InvalidOperationException is caught; a stored flag that bool.Parse rejects throws
        /// FormatException to the caller.
        /// </summary>
        public static bool HasValidLicense
        {
            get
            {
                try
                {
                    return LoadLicense().Valid;
                }
                catch( InvalidOperationException )
                {
                    return false;
                }
            }
        }
        public static bool HasEnabledLicense
        {
            get
            {
                try
                {
                    var license = LoadLicense();
                    return license.Valid && !license.Disabled;
                }
                catch( InvalidOperationException )
                {
                    return false;
                }
            }
        }

        public static ProfileLicense LoadLicense()
        {
            string username;
            if( !PersistentVariableHandler.TryGetValue( Utils.GetAssemblyGuid(), ProfileUsername, out username ) )
            {
                return new ProfileLicense();
            }

            string password;
            if( !PersistentVariableHandler.TryGetValue( Utils.GetAssemblyGuid(), ProfilePassword, out password ) )
            {
                return new ProfileLicense();
            }

            string disabledStr;
            if( !PersistentVariableHandler.TryGetValue( Utils.GetAssemblyGuid(), ProfileDisabled, out disabledStr ) )
            {
                disabledStr = "false";
            }


            // bool.Parse accepts "True" or "False" in any case, which matches the text Save
            // writes.
            return new ProfileLicense( username, password, bool.Parse( disabledStr ) );
        }

        /// <summary>
        /// The password is computed from the username, so the result is valid exactly when the
        /// username is longer than the minimum.
        /// </summary>
        public static ProfileLicense CreateLicense(string username)
        {
            return new ProfileLicense( username );
        }

        /// <summary>
        /// The entered password is lower-cased in the constructor, so its letter case does not
        /// matter.
        /// </summary>
        public static ProfileLicense ValidateLicense(string username, string password)
        {
            return new ProfileLicense( username, password, false );
        }

        private ProfileLicense() : this( "", "" ) { }

        private ProfileLicense( string username )
            : this( username, CalculatePassword( username ) )
        { }

        private ProfileLicense( string username, string password )
            : this( username, password, false )
        { }

        private ProfileLicense( string username, string password, bool disabled )
        {
            _username = username;
            _password = password.ToLower();
            _disabled = disabled;

            ValidateLicense();
        }

        #region Variable Methods

        private void ValidateLicense()
        {
            var calculatedPassword = CalculatePassword( _username );

            // An empty license has length 0 and is invalid whatever the password.
            _valid = _username.Length > MinimumUsernameLength && _password == calculatedPassword;
        }

        private static string CalculatePassword( string username )
        {
            // Salts wrap the username in pre, username, post order.
            return Utils.GenerateMD5Hash( PreUsernameSalt + username + PostUsernameSalt ).ToLower();
        }
        #endregion

        #region Save Functions


        /// <summary>
        /// Writes under the same keys LoadLicense reads, storing the flag as bool.ToString text.
        /// </summary>
        public void Save()
        {
            PersistentVariableHandler.TrySetValue( Utils.GetAssemblyGuid(), ProfileUsername, _username );
            PersistentVariableHandler.TrySetValue( Utils.GetAssemblyGuid(), ProfilePassword, _password );
            PersistentVariableHandler.TrySetValue( Utils.GetAssemblyGuid(), ProfileDisabled, _disabled.ToString() );
        }
        #endregion

        #region Encapsules

        public string Username
        {
            get { return _username; }
        }

        public string Password
        {
            get { return _password; }
        }

        public bool Valid
        {
            get { return _valid; }
        }


        public bool Disabled
        {
            get { return false; }
            set { _disabled = value; }
        }
        #endregion
    }
}
