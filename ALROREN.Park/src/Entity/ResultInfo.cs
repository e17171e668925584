/*
 * Holds an integer Result code and a Msg text as plain virtual properties with no checks; the
 * codes' meanings aren't defined here.
 */
using System;

namespace ALROREN.Park.Entity
{
    [Serializable]
    public class ResultInfo
    {
        public ResultInfo() { }

        private int _result;
        public virtual int Result
        {
            get { return _result; }
            set { _result = value; }
        }

        private string _msg;
        public virtual string Msg
        {
            get { return _msg; }
            set { _msg = value; }
        }
    }
}
