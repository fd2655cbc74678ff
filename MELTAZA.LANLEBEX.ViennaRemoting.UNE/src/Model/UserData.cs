using System;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Model
{
    /// <summary>
    /// Value type for the user stamp stored on the device: write date plus application and user
    /// name, compared by value.
    /// </summary>
    public class UserData
    {
        public UserData(DateTime date, string userName, string appName)
        {
            this.Date = date;
            this.UserName = userName;
            this.AppName = appName;
        }

        public DateTime Date { get; }
        public string UserName { get; }
        public string AppName { get; }

        //Overriden Methods to enable comparison checking
        public override bool Equals(object obj)
        {
            // Requires the exact same runtime type, so a subclass instance never equals a base
            // instance even with equal fields.
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            var newUserdata = (UserData)obj;
            return AppName == newUserdata.AppName &&
                   UserName == newUserdata.UserName &&
                   Date == newUserdata.Date;
        }

        public override int GetHashCode()
        {
            unchecked // Overflow is fine, just wrap
            {
                int hash = Date.GetHashCode();
                // Multiplying by the prime 397 before each XOR keeps field order significant; null
                // names contribute 0.
                hash = (hash * 397) ^ (UserName != null ? UserName.GetHashCode() : 0);
                hash = (hash * 397) ^ (AppName != null ? AppName.GetHashCode() : 0);
                return hash;
            }
        }

        /// <summary>
        /// Compares an App name and a user name
        /// </summary>
        /// <param name="app">app name to compare with</param>
        /// <param name="username">user name to compare with</param>
        /// <returns>boolean. True is app name and username equals with current app name and username</returns>
        public bool IsSameAppAndUser(string app, string username)
        {
            // Device names are padded to fixed widths, 10 for the app and 14 for the user.
            if (StringsAreSame(AppName, app, 10) == false) return false;  // App Id matches
            if (StringsAreSame(UserName, username, 14) == false) return false;  //User ID is the same
            return true;
        }

        /// <summary>
        /// True when string2 begins with string1 and, if string1 is shorter than the field width,
        /// both have equal length. Example with width 10: "AB" vs "AB" is true, "AB" vs "ABC" is
        /// false. Throws on null input.
        /// </summary>
        internal static bool StringsAreSame(string string1, string string2, int lenghtToBeChecked)
        {
            if (string1.Length > string2.Length) return false;
            if (string1.Length < lenghtToBeChecked && (string1.Length != string2.Length)) return false;
            if (string2.StartsWith(string1) == false) return false;
            return true;
        }
    }
}
