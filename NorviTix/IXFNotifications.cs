using XLabs.Forms.Mvvm;

namespace NorviTix
{
    /// <summary>
    /// Global interface to plato-platform sounds calling
    /// </summary>
    public interface IXFNotifications
    {
        /// <summary>
        /// Send XFNotification to Android tray, iOS nothing to do as iOS show notification according to iPhone setting
        /// </summary>
        /// <param name="title"> title of notification</param>
        /// <param name="description">description of notification</param>
        void SendXFNotification(string title, string description, int iconID);

        /// <summary>
        /// Get current notification registration ID, used to push notification 
        /// </summary>
        string GetRegistrationID();

        /// <summary>
        /// Takes no arguments, so no single notification can be picked by title or ID.
        /// </summary>
        void CleanNotification();
    }
}
