namespace JALLATIX.CU.Entity
{
    /// <summary>
    /// The platform login the main client hands over. LoginPassword is encrypted with the KMC key
    /// (base64 of a 16-byte IV followed by the AES-256-CBC cipher text). A domain name selects the
    /// domain (Windows user) login.
    /// </summary>
    public class LoginInfo
    {
        public string LoginName { get; set; }

        public string LoginPassword { get; set; }

        public string LoginIp { get; set; }

        public int LoginPort { get; set; }

        public string DomainName { get; set; }
    }
}
