namespace Killer.DataAccess
{
    /// <summary>
    /// This Class encapsulates information about OC errors and solutions.
    /// </summary>
    public class ErrorMessagesModel
    {
        // Must default to "Overclocking Unavailable"
        private string _errorTitle;

        /// <summary>
        /// Seeds the title so a model that never has ErrorTitle set still shows the
        /// overclocking-unavailable heading.
        /// </summary>
        public ErrorMessagesModel()
        {
            _errorTitle = ErrorMessages.ErrorTileTitle;
        }

        public string ErrorTitle
        {
            get { return _errorTitle; }
            set { _errorTitle = value; }
        }

        /// <summary>
        /// Reason and Resolution start as null until the caller fills them.
        /// </summary>
        public string Reason { get; set; }
        public string Resolution { get; set; }
        public bool ShowDownloadCenterLink { get; set; }
    }
}
