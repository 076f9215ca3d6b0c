namespace EvraVia.ViewsModule.WebModule.CloudBusiness
{
    /// <summary>
    /// Reply of the cloud's certificate switch query (JSON): errorCode, data.doubleSwitch (2 = on).
    /// </summary>
    public class CloudSSLStatus
    {
        public string errorCode { get; set; }
        public string errorMsg { get; set; }
        public CloudSSLStatusData data { get; set; }
    }

    /// <summary>
    /// data of CloudSSLStatus.
    /// </summary>
    public class CloudSSLStatusData
    {
        public int doubleSwitch { get; set; }
    }

    /// <summary>
    /// Reply of file_download.get_secret_key (JSON): the secret key encrypted with the cloud's
    /// private key, and the public key to read it (both Base64).
    /// </summary>
    public class CloudSSLKey
    {
        public string errorCode { get; set; }
        public string errorMsg { get; set; }
        public CloudSSLKeyData data { get; set; }
    }

    /// <summary>
    /// data of CloudSSLKey.
    /// </summary>
    public class CloudSSLKeyData
    {
        public string secretKey { get; set; }
        public string pubKey { get; set; }
    }

    /// <summary>
    /// Reply of file_download.get_client_secret (JSON): the encrypted certificate secret (hex)
    /// and the SHA-256 of its plain text.
    /// </summary>
    public class CloudSSLSecret
    {
        public string errorCode { get; set; }
        public string errorMsg { get; set; }
        public CloudSSLSecretData data { get; set; }
    }

    /// <summary>
    /// data of CloudSSLSecret.
    /// </summary>
    public class CloudSSLSecretData
    {
        public string certSecret { get; set; }
        public string sha256 { get; set; }
    }
}
