/*
 * Holds one payment log entry as a plain entity: a numeric id, a message text and an optional
 * date, each kept in a private field behind a virtual property.
 */
namespace ALROREN.Park.Entity
{
    /// <summary>
    ///支付错误日志表
    /// </summary>
    public class Pay_Log : EntityBase<Pay_Log>
    {
        #region Constructor

        private long _autoid;
        private string _msg;
        private System.DateTime? _indate;

        public Pay_Log() { }
        #endregion

        #region Public Property
        public virtual long AutoID
        {
            get { return _autoid; }
            set { _autoid = value; }
        }
        public virtual string Msg
        {
            get { return _msg; }
            set { _msg = value; }
        }
        /// <summary>
        /// Indate is nullable, so an entry may carry no date; a new instance starts with AutoID 0
        /// and null Msg and Indate.
        /// </summary>
        public virtual System.DateTime? Indate
        {
            get { return _indate; }
            set { _indate = value; }
        }


        #endregion
    }
}
