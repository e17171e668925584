/*
 * Holds an integer result code, a description and a payload that is kept as a string rather than
 * as a typed object.
 */
namespace ALROREN.Park
{
    public class ResultJson
    {
        private int _result;
        private string _desc;
        private string _data;

        public int Result
        {
            get { return _result; }
            set { _result = value; }
        }

        public string Desc
        {
            get { return _desc; }
            set { _desc = value; }
        }

        public string Data
        {
            get { return _data; }
            set { _data = value; }
        }
    }
}
