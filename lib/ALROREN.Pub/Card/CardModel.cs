using System;

namespace ALROREN.Pub.Card
{
    /// <summary>
    /// 卡片信息 (Pub_CardInfo)
    /// </summary>
    [Serializable]
    public class CardModel
    {
        /// <summary>
        /// 卡号 (内部编号)
        /// </summary>
        public string CardNo { get; set; }
        /// <summary>
        /// 卡 ID (物理卡号；车牌卡为车牌)
        /// </summary>
        public string CardID { get; set; }
        /// <summary>
        /// 印刷号
        /// </summary>
        public string NumNo { get; set; }
        /// <summary>
        /// 卡片介质 (4 车牌)
        /// </summary>
        public int CardMaterialID { get; set; }
    }
}
