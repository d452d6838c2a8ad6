namespace MouseLink.Server.Data
{
    /// <summary>
    /// Bound by property name, so the lowercase names must match the configuration keys.
    /// </summary>
    public class MC_JWT
    {
        public string? key { get; set; }
        public string? issuer { get; set; }
    }
}
