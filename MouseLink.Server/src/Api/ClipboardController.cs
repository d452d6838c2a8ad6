/*
 * Exposes the Windows clipboard over authorized HTTP endpoints, so a client can read and write
 * text and images. Every clipboard call runs through the WPF application dispatcher, because the
 * clipboard can only be used from the UI (STA) thread and requests arrive on worker threads.
 * Images are sent out as PNG. Images that come in are re-encoded as JPEG twice: once into memory
 * for the clipboard and once to a temp file. The temp file is what the notification's open-image
 * action launches.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Mvc;
using MouseLink.MVVM.Localization;
using MouseLink.MVVM.Service;
using MouseLink.MVVM.ViewModel;
using Notification.Wpf;
using Notification.Wpf.Classes;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Media.Imaging;

namespace MouseLink.Server.Api
{
    [Route("api/[controller]")]
    [ApiController]
    [Authorize]
    public class ClipboardController : Controller
    {
        private readonly NotificationService notificationService;
        public ClipboardController(NotificationService notificationService, MainWindowViewModel mainWindowViewModel)
        {
            this.notificationService = notificationService;
        }

        [HttpGet]
        [Route("Text")]
        public Task<MA_ResultModel> GetText()
        {
            MA_ResultModel result = new MA_ResultModel();
            // Invoke blocks until the delegate has run, so result is already replaced when it is
            // returned; Success follows ContainsText, while GetText yields an empty string when
            // there is no text.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                result = new MA_ResultModel()
                {
                    Success = Clipboard.ContainsText(),
                    Data = new Data.MA_Clipboard()
                    {
                        Text = Clipboard.GetText(),
                    },
                };            
            });
            return Task.FromResult(result);
        }

        [HttpPost]
        [Route("Text")]
        public Task<MA_ResultModel> SetText(string Text)
        {
            MA_ResultModel result = new MA_ResultModel();
            // A missing Text leaves Success false without touching the clipboard, but an empty
            // string is still written.
            if (Text != null)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    Clipboard.SetText(Text);
                    result.Success = true;
                });
            }
            return Task.FromResult(result);
        }

        [HttpGet]
        [Route("Image")]
        public async Task<IActionResult> GetImage()
        {
            FileStreamResult? result = null;
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                // GetImage returns null when the clipboard holds no image, which leaves result
                // null and turns the response into 404.
                var image = System.Windows.Clipboard.GetImage();
                if (image != null)
                {
                    var stream = StreamFromBitmapSource(image);
                    // The encoder leaves the position at the end, and FileStreamResult reads from
                    // the current position, so without this rewind the body would be empty.
                    stream.Seek(0, SeekOrigin.Begin);
                    result = new FileStreamResult(stream, "image/png");
                }
            });
            if (result == null)
            {
                return this.NotFound();
            }
            return result;        
        }

        [HttpPost]
        [Route("Image")]
        public async Task<IActionResult> SetImage()
        {
            try
            {
                var files = HttpContext.Request.Form.Files;
                using (var stream = new MemoryStream())
                {
                    // First throws on a request with no files, and FromStream throws on data that
                    // is not an image; both are caught below and answered with 400.
                    await files.First().CopyToAsync(stream);
                    using var image = System.Drawing.Image.FromStream(stream);
                    // InvokeAsync is awaited, so Ok is only returned after the clipboard is set
                    // and the notification is shown.
                    await System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        var imageSource = new System.Windows.Media.Imaging.BitmapImage();
                        using (MemoryStream srcStream = new())
                        {
                            // The name is fixed, so each upload overwrites the previous temp image
                            // that older notifications would open.
                            var tmpImageName = Path.Combine(Path.GetTempPath(), "mobile_mouse_img.jpg");
                            image.Save(srcStream, ImageFormat.Jpeg);
                            image.Save(tmpImageName, ImageFormat.Jpeg);
                            srcStream.Position = 0;

                            imageSource.BeginInit();
                            // OnLoad makes EndInit read the whole stream at once, so the image
                            // stays usable after srcStream is disposed at the end of the using
                            // block.
                            imageSource.CacheOption = BitmapCacheOption.OnLoad;
                            imageSource.UriSource = null;
                            imageSource.StreamSource = srcStream;
                            imageSource.EndInit();
                            Clipboard.SetImage(imageSource);

                            var content = notificationService.GetBaseContent();
                            content.CloseOnClick = false;
                            content.Image = new NotificationImage()
                            {
                                Source = imageSource,
                                Position = ImagePosition.Left,
                            };
                            content.LeftButtonContent = LocalizationManager.GetLoc("t_open_image");
                            content.LeftButtonAction = () => OpenImage(tmpImageName);
                            // Shows the notification for five seconds and passes OpenImage again
                            // as a separate callback, next to the left button.
                            notificationService.NotificationManager.Show
                            (
                                content,
                                "", TimeSpan.FromSeconds(5), () => OpenImage(tmpImageName), null, false, true
                            );
                        }
                        return;
                    });
                }
                return this.Ok();
            }
            catch
            {
                return this.BadRequest();
            }        
        }

        /// <summary>
        /// Encodes one frame as PNG into a new MemoryStream and leaves its position at the end; the
        /// caller owns the stream and must rewind it.
        /// </summary>
        private Stream StreamFromBitmapSource(BitmapSource writeBmp)
        {
            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            BitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(writeBmp));
            encoder.Save(stream);
            return stream;
        }

        /// <summary>
        /// UseShellExecute opens the file with whatever program is associated with its extension;
        /// failures are only logged, because the caller is a notification action with nowhere to
        /// report them.
        /// </summary>
        private void OpenImage(string filePath)
        {
            try
            {
                System.Diagnostics.ProcessStartInfo processStartInfo = new System.Diagnostics.ProcessStartInfo()
                {
                    FileName = filePath,
                    UseShellExecute = true,
                };
                System.Diagnostics.Process.Start(processStartInfo);
            }
            catch (Exception ex)
            {
                Insight.AppInsight.Error(ex, "OpenImage");
            }
        }
    }
}
