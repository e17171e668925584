/*
 * Abstract base that gives derived results a success flag, a status code and a message.
 */
namespace ALROREN.Park
{
    public abstract class Result
    {
        private bool _success;
        private int _status;
        private string _message;

        /// <summary>
        /// Success is stored separately and is never derived from Status.
        /// </summary>
        public bool Success
        {
            get { return _success; }
            set { _success = value; }
        }

        public int Status
        {
            get { return _status; }
            set { _status = value; }
        }

        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }
    }
}
