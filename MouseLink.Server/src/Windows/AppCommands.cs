namespace MouseLink.Server.Method {
    /// <summary>
    /// Windows' APPCOMMAND codes for the media and volume keys, sent by AppCommand.Send.
    /// </summary>
    public enum AppCommands {
        VolumeMute = 8,
        VolumeDown = 9,
        VolumeUp = 10,
        MediaNextTrack = 11,
        MediaPreviousTrack = 12,
        MediaStop = 13,
        MediaPlayPause = 14,
    }
}
