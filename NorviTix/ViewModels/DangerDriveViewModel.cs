/*
 * Wraps one DangerDrive for binding by copying its seven fields once, in the constructor. The
 * copies are plain auto-properties, so later edits to either object don't reach the other, and
 * setting them raises no change notification. item must not be null.
 */
using NorviTix.Models;
using XLabs.Forms.Mvvm;

namespace NorviTix.ViewModels
{
    public class DangerDriveViewModel : ViewModel
    {
        public DangerDriveViewModel(DangerDrive item)
        {
            tboxid = item.tboxid;
            chepaino = item.chepaino;
            alarmtype = item.alarmtype;
            alarmname = item.alarmname;
            locationx = item.locationx;
            locationy = item.locationy;
            alarmtime = item.alarmtime;
        }

        public string tboxid { get; set; }
        public string chepaino { get; set; }
        public string alarmtype { get; set; }
        public string alarmname { get; set; }
        public string locationx { get; set; }
        public string locationy { get; set; }
        public string alarmtime { get; set; }
    }
}
