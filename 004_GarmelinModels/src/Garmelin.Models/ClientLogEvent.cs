/*
 * Records a client log entry with message, exception details, path, user and level.
 */
namespace Garmelin.Models
{
    public class ClientLogEvent : BaseEntity
    {
        /// <summary>
        /// The setter is internal, so only this assembly can change it after the constructor stamps
        /// the current UTC time.
        /// </summary>
        public DateTime Timestamp { get; internal set; }
        public string Message { get; set; }
        public string ExceptionMessage { get; set; }
        public string StackTrace { get; set; }
        public string InnerExceptionMessage { get; set; }
        public string CurrentPath { get; set; }
        public AppUser User { get; set; }
        public string Level { get; set; }

        public ClientLogEvent()
        {
            Timestamp = DateTime.UtcNow;
        }
    }
}
