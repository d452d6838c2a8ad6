using Microsoft.AspNetCore.SignalR;

namespace MouseLink.Server.Signalr {
    /// <summary>
    /// The phone's live channel: VolumeControl pushes MasterVolumeChanged to its clients.
    /// </summary>
    public class MainHub : Hub {
    }
}
