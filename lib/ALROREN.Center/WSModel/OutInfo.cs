/*
 * Exit record uploaded to the platform. It names the stay by CardInId and records the gate, the
 * user, and the opening mode, which is kept both as a code and as a display name.
 */
using System;

namespace ALROREN.Center.WSModel
{
    /// <summary>
    /// 出场记录 (上传到车安通)
    /// </summary>
    [Serializable]
    public class OutInfo
    {
        public int AreaId { get; set; }
        public int CardInId { get; set; }
        public string CardNo { get; set; }
        public DateTime OutDate { get; set; }
        public int SourceType { get; set; }
        public string Username { get; set; }
        public string Mobile { get; set; }
        public string Gatename { get; set; }
        public string UserNo { get; set; }
        public string GateNo { get; set; }
        public string OpenMode { get; set; }
        public string OpenModeName { get; set; }
    }
}
