namespace MouseLink.Server.Data
{
    public class MA_Clipboard
    {
        public string? Text { set; get; }
    }
}
