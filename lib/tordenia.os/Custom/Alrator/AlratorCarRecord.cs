/*
 * Builds the in/out record sent to Alrator from a ParkInOutInfo, with the car park identified by a
 * branch number supplied separately.
 */
using System;
using tordenia.os.Custom.JalneRel;

namespace tordenia.os.Custom.Alrator
{
    /// <summary>
    /// 推送到 renrevel 市场系统 (Alrator) 的车辆进出记录
    /// </summary>
    public class AlratorCarRecord
    {
        /// <summary>
        /// Filled from the branchNo argument, not from the info.
        /// </summary>
        public string ParkCode { get; set; }
        public string Plate { get; set; }
        public string PlateColor { get; set; }
        /// <summary>
        /// 进出类型: 1 进场，其它为出场
        /// </summary>
        public string InOutType { get; set; }
        public string Time { get; set; }
        public string GateName { get; set; }
        /// <summary>
        /// 图片名；由识别信息生成时先为图片内容 (Base64)
        /// </summary>
        public string ImageName { get; set; }

        /// <summary>
        /// Fields are copied one to one. ImageName receives info.Image, which is picture content
        /// rather than a name; AlratorParkInOutImage.From later copies whatever ImageName holds at
        /// that time.
        /// </summary>
        public static AlratorCarRecord From(string branchNo, ParkInOutInfo info)
        {
            return new AlratorCarRecord
            {
                ParkCode = branchNo,
                Plate = info.PlateNo,
                PlateColor = info.PlateColor,
                InOutType = info.InOut,
                Time = info.Time,
                GateName = info.FullName,
                ImageName = info.Image
            };
        }
    }
}
