using MouseLink.Server.Data;
using System.Collections.ObjectModel;
using System.Text.Json;

namespace MouseLink.MVVM.ViewModel {
    /// <summary>
    /// The programs the PC offers the phone, read from the JSON data file that the "Programs" setting
    /// names. Each Icon is a path under wwwroot, such as "wwwroot\icons\notepad.png".
    /// </summary>
    public class ProgramPageViewModel {
        public ObservableCollection<MA_DeviceProgram>? Programs { get; set; }

        public ProgramPageViewModel(IConfiguration configuration) {
            using var file = File.OpenRead(configuration["Programs"] ?? "programs.json");
            Programs = JsonSerializer.Deserialize<ObservableCollection<MA_DeviceProgram>>(file);
        }
    }
}
