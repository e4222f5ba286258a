/*
 * Holds the values read from a license file, with defaults that remain whenever the file lacks the
 * matching column.
 */
namespace com.alvoto.Copilot
{
    /// <summary>
    /// Summary description for LicenseInfo.
    /// </summary>
    internal class LicenseInfo
    {
        // Perminent License : LicenseValidUntil
        public const int PERMINENT_LICENSE = 0;

        // Private Values
        private string licenseKey = "Nobody";
        private string licenseType = "Free";
        /// <summary>
        /// A default of -1 makes License.checkValidLicense reject the license for every application
        /// major version of 0 or above, unless the file sets a version.
        /// </summary>
        private int licenseVersion = -1;
        private long licenseIssuedOn = 0;
        /// <summary>
        /// Defaults to 0, the same value as PERMINENT_LICENSE.
        /// </summary>
        private long licenseValidUntil = 0;
        private string licenseBy = "ALVOTO";

        public LicenseInfo()
        {
        }

        public string LicenseKey
        {
            get { return this.licenseKey; }
            set { this.licenseKey = value; }
        }
                public string LicenseType
        {
            get { return this.licenseType; }
            set { this.licenseType = value; }
        }
        public int LicenseVersion
        {
            get { return this.licenseVersion; }
            set { this.licenseVersion = value; }
        }
        public string LicenseBy
        {
            get { return this.licenseBy; }
            set { this.licenseBy = value; }
        }
        public long LicenseIssuedOn
        {
            get { return this.licenseIssuedOn; }
            set { this.licenseIssuedOn = value; }
        }
        public long LicenseValidUntil
        {
            get { return this.licenseValidUntil; }
            set { this.licenseValidUntil = value; }
        }

    }
}
