using System.Collections.Generic;

namespace ALROREN.Pub.Card
{
    /// <summary>
    /// 卡片服务：卡片 (Pub_CardInfo 与停车场/门禁/梯控子卡)、卡组 (Park_UserGroupM) 及发卡用到的基础资料
    /// </summary>
    public interface ICardService
    {
        /// <summary>
        /// 人员的全部卡片 (按发卡时间)
        /// </summary>
        List<CardModel> GetCardInfosByUserNo(string userNo);

        /// <summary>
        /// 按表面号取卡 (含停车场子卡)，优先未注销的卡；没有时为 null
        /// </summary>
        CardModel GetCardInfoByNumNo(string numNo);

        /// <summary>
        /// 按车牌取未注销的卡 (车牌卡的卡 ID 或车辆档案的车牌)；没有时为 null
        /// </summary>
        CardModel GetCardInfoByLicensePlate(string licensePlate);

        /// <summary>
        /// 车牌是否有未注销的停车场卡 (月卡、储值卡等有卡车辆)
        /// </summary>
        bool IsChargeCard(string licensePlate);

        /// <summary>
        /// 卡号是否已存在
        /// </summary>
        bool Exists(string cardNo);

        /// <summary>
        /// 表面号是否已被未注销的卡使用
        /// </summary>
        bool ExistsNumNo(string numNo);

        /// <summary>
        /// 物理卡号是否已被未注销的卡使用
        /// </summary>
        bool ExistsCardID(string cardId);

        /// <summary>
        /// 新卡号：现有数字卡号的最大值加 1 (8 位，不足补 0)
        /// </summary>
        string GetNewCardNo();

        /// <summary>
        /// 写入卡片及其停车场/门禁/梯控子卡
        /// </summary>
        void AddCardInfo(CardModel card);

        /// <summary>
        /// 修改卡片 (Pub_CardInfo) 的状态、持卡人与有效期，不含子卡
        /// </summary>
        void UpdateCardInfo(CardModel card);

        /// <summary>
        /// 卡片的停车场子卡；没有时为 null
        /// </summary>
        ParkCardModel GetParkCardInfo(string cardNo);

        void AddParkCardInfo(ParkCardModel park);

        void UpdateParkCardInfo(ParkCardModel park);

        /// <summary>
        /// 卡片的门禁子卡；没有时为 null
        /// </summary>
        AcssCardModel GetAcssCardInfo(string cardNo);

        void AddAcssCardInfo(AcssCardModel acss);

        void UpdateAcssCardInfo(AcssCardModel acss);

        /// <summary>
        /// 更换车牌卡的车牌 (卡 ID 与表面号)
        /// </summary>
        void UpdateLicensePlate(string cardNo, string licensePlate);

        /// <summary>
        /// 把车牌对应的未注销卡片绑定到持卡人，返回更新的卡片数
        /// </summary>
        int BindUser(string userNo, string licensePlate);

        bool ExistsTariffID(int tariffId);

        bool ExistsParkingArea(string parkingArea);

        bool ExistsStoredLtdCarTypeID(int carTypeId);

        bool ExistsTimeLtdCarTypeID(int carTypeId);

        bool ExistsDiscountSet(int discountSetId);

        /// <summary>
        /// 商家是否有此优惠
        /// </summary>
        bool ExistsDiscountSet(int businessId, int discountId);

        /// <summary>
        /// 默认月卡缴费类型 (系统参数 Parking/DefaultMonthTariffID)；未设置时为 0
        /// </summary>
        int GetDefaultMonthTariffID();

        string GetMonthTariffName(int tariffId);

        string GetParkGrantName(int grantId);

        string GetAcssGrantName(int grantId);

        /// <summary>
        /// 组名称是否已存在
        /// </summary>
        bool ExistsGroupName(string groupName);

        /// <summary>
        /// 组号是否存在
        /// </summary>
        bool ExistsGroupId(int groupId);

        /// <summary>
        /// 组号是否已被未注销的卡片使用
        /// </summary>
        bool IsUserGroupId(int groupId);

        /// <summary>
        /// 新增组 (组号为现有最大组号加 1)，返回写入的行数
        /// </summary>
        int AddUserGroupM(ParkUserGroupMModel model);

        /// <summary>
        /// 按组名称取组号；没有时为 -1
        /// </summary>
        int GetGroupId(string groupName);

        ParkUserGroupMModel GetUserGroupModel(int groupId);

        /// <summary>
        /// 修改组名称、车位数、月最高扣费限额与备注，返回更新的行数
        /// </summary>
        int UpdateByGroupId(int groupId, ParkUserGroupMModel model);

        /// <summary>
        /// 删除组，返回删除的行数
        /// </summary>
        int DeleteUserGroupM(int groupId);

        /// <summary>
        /// 修改卡片的组号与卡组类型，返回更新的行数
        /// </summary>
        int UpdateUserGroupId(string cardNo, int groupId, int groupType);

        /// <summary>
        /// 组内在场车辆数 (已占用的团体车位)
        /// </summary>
        int GetUsedBerthNum(int groupId);
    }
}
