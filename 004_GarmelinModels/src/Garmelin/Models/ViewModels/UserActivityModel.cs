namespace Garmelin.Models.ViewModels
{
    /// <summary>
    /// User / TaskType Computed Count Model
    /// </summary>
    public class UserActivityModel
    {
        /// <summary>
        /// Username
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Count
        /// </summary>
        public int Count { get; set; }
    }
}
