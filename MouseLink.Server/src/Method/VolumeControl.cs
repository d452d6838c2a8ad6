/*
 * Reads and sets the master volume of the default playback device, and pushes volume and mute
 * changes to every SignalR client. The constructor subscribes to volume notifications on the
 * multimedia-role endpoint. Reads and writes go through the console-role endpoint, and each call
 * opens and disposes its own device.
 */
using MouseLink.Server.Signalr;
using Microsoft.AspNetCore.SignalR;
using NAudio.CoreAudioApi;

namespace MouseLink.Server.Method {
    public class VolumeControl {
        /// <summary>
        /// Static enumerator used only to obtain the endpoint whose notifications are watched.
        /// </summary>
        private static MMDeviceEnumerator enumer = new MMDeviceEnumerator();
        private readonly IHubContext<MainHub> hub;
        public MMDevice? mdRender;
        private readonly MMDeviceEnumerator? enumerator;

        public VolumeControl(IHubContext<MainHub> hub) {
            this.hub = hub;

            // If audio setup fails, everything is swallowed; if enumerator stays null, the getters
            // return 0 and false and SetMain does nothing.
            try {
                enumerator = new MMDeviceEnumerator();
                mdRender = enumer.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
                mdRender.AudioEndpointVolume.OnVolumeNotification += async (volumeData) =>
                await SendMasterVolume(volumeData.MasterVolume, volumeData.Muted);
            } catch (Exception) { }
        }

        public void SetMain(double value) {
            if (enumerator != null) {
                using MMDevice device = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Console);
                // The scalar level runs from 0 to 1, so 0.5 sets half volume.
                device.AudioEndpointVolume!.MasterVolumeLevelScalar = Convert.ToSingle(value);
            }
        }
        public double GetMain() {
            if (enumerator != null) {
                using MMDevice device = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Console);
                return device.AudioEndpointVolume!.MasterVolumeLevelScalar;
            }
            return 0;
        }
        public bool GetMute() {
            if (enumerator != null) {
                using MMDevice device = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Console);
                return device.AudioEndpointVolume.Mute;
            }
            return false;
        }

        /// <summary>
        /// Values the notification already supplies are passed straight on; missing ones are read
        /// fresh. Send errors are ignored.
        /// </summary>
        public async Task SendMasterVolume(float? value = null, bool? mute = null) {
            try {
                await hub.Clients.All.SendAsync("MasterVolumeChanged", value ?? GetMain(), mute ?? GetMute());
            } catch { }
        }
    }
}
