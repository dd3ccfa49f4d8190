namespace TaldaLia.Device
{
    /// <summary>
    /// Firmware version major.minor with build number. The minor part is shown with two digits,
    /// so 3.2 reads "3.02".
    /// </summary>
    class SwVersion
    {
        public int Major { get; private set; }
        public int Minor { get; private set; }
        public int Build { get; private set; }

        public SwVersion(int major, int minor) : this(major, minor, 0)
        {
        }

        public SwVersion(int major, int minor, int build)
        {
            Major = major;
            Minor = minor;
            Build = build;
        }

        /// <summary>
        /// True when this version is at least major.minor; the build is not looked at.
        /// </summary>
        public bool Check(int major, int minor)
        {
            return Major > major || (Major == major && Minor >= minor);
        }

        /// <summary>
        /// True when this version is at least major.minor.build, compared part by part.
        /// </summary>
        public bool isHigherOrEqual(int major, int minor, int build)
        {
            if (Major != major)
                return Major > major;
            if (Minor != minor)
                return Minor > minor;
            return Build >= build;
        }

        public override string ToString()
        {
            return Major.ToString() + "." + Minor.ToString("D2");
        }

        public string ToExtendedString()
        {
            return ToString() + "." + Build.ToString();
        }
    }
}
