namespace MouseLink.Server.Data
{
    public class MC_JWT
    {
        public MC_JWT()
        {
        }

        public string issuer { set; get; } = "SimpleMouseMCDeviceIssuer";
        public string key { set; get; } = "YOUR_JWT_SIGNING_KEY_PLACEHOLDER_0123456789";
    }
}
