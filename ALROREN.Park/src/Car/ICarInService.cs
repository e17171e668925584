using System;
using System.Collections.Generic;
using System.ServiceModel;
using TordeNia.Common;
using ALROREN.Center.WSModel;

namespace ALROREN.Park.Car
{

    /// <summary>
    /// 入场数据操作类
    /// </summary>
    public interface CarInDao
    {
        /// <summary>
        /// 根据卡号读取当前入场数据
        /// </summary>
        /// <param name="cardNo"></param>
        /// <returns></returns>
        CarInModel GetCurrCarInByCardNo(string cardNo);

        /// <summary>
        /// 根据车牌获取当前入场信息
        /// </summary>
        /// <param name="licensePlate"></param>
        /// <returns></returns>
        CarInModel GetCurrCarInByLicensePlate(string licensePlate);
        /// <summary>
        /// 根据卡Id获取当前入场信息
        /// </summary>
        /// <param name="cardInId">自动Id</param>
        /// <returns></returns>
        CarInModel GetCurrCarIn(long cardInId);
        /// <summary>
        /// 根据卡Id获取出(cardInId值一直没变)
        /// </summary>
        /// <param name="cardInId">自动Id</param>
        /// <returns></returns>
        CarInModel GetCarOut(long cardInId);
        /// <summary>
        /// 根据卡Id获取当前出场信息
        /// </summary>
        /// <param name="cardInId">自动Id</param>
        /// <returns></returns>
        CarInModel GetCurrCarOut(long cardInId);

        /// <summary>
        /// 获取出入场数据
        /// </summary>
        /// <param name="startDate">开始日期</param>
        /// <param name="includeStart">是否包含开始日期数据</param>
        /// <returns></returns>
        List<CarInModel> GetCarInOut(DateTime startDate, bool includeStart);

        /// <summary>
        /// 根据OpenId，车牌判断当前入场数据
        /// </summary>
        /// <param name="openId"></param>
        /// <param name="licensePlate"></param>
        /// <returns></returns>
        CarInModel GetCurrCarIn(string openId, string licensePlate);

        /// <summary>
        /// 获取当前入场集合
        /// </summary>
        /// <param name="condition">查询条件</param>
        /// <returns></returns>
        List<CarInModel> GetCurrCarInList(CarInConditionModel condition);
        /// <summary>
        /// 获取当前入场（车牌模糊）
        /// </summary>
        /// <param name="condition">查询条件</param>
        /// <returns></returns>
        List<CarInModel> GetCurrCarInListByLike(CarInConditionModel condition);
        /// <summary>
        /// 获取当前入场集合
        /// </summary>
        /// <param name="condition">查询条件</param>
        /// <returns></returns>
        List<CarInModel> GetCurrCarInListByCondition(CarInConditionModel condition);

        /// <summary>
        /// 获取最后的收费缴纳记录
        /// </summary>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        WaitPayModel GetLastWaitPay(int deviceId);

        /// <summary>
        /// 获取最后的收费缴纳记录
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="lastTime">最后时间（最近SQL语句规定的秒数）</param>
        /// <returns></returns>
        WaitPayModel GetLastWaitPay(int deviceId, int lastTime);

        /// <summary>
        /// 获取最后的收费缴纳记录
        /// </summary>
        /// <param name="licensePlate">车牌</param>
        /// <param name="lastTime">最后时间（最近SQL语句规定的秒数）</param>
        /// <returns></returns>
        WaitPayModel GetLastWaitPay(string licensePlate, int lastTime);

        /// <summary>
        /// 更新入场数据的可上传状态
        /// </summary>
        /// <param name="cardInId">入场数据自增ID</param>
        /// <param name="status">车辆上传状态－未上传</param>
        /// <returns>是否更新成功</returns>
        bool UpdateCarInUploaded(long cardInId, int status);

        /// <summary>
        /// Sets the upload status of the entry's small picture, keyed only by the entry id.
        /// </summary>
        bool UpdateCarInMinPicUploadStatus(long cardInId, int status);

        /// <summary>
        /// The large-picture variant also takes the entry time, so the row is matched by both id
        /// and time.
        /// </summary>
        bool UpdateCarInMaxPicUploadStatus(long cardInId, DateTime inDate, int status);

        /// <summary>
        /// Marks whether the entry detail record has been sent; status uses the same codes as the
        /// other upload flags.
        /// </summary>
        bool UpdateCarInDetailHasSend(long cardInId, int status);

        /// <summary>
        /// 根据时间段查询车流量
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <returns></returns>
        TrafficModel GetTraffic(DateTime startTime, DateTime endTime);

        /// <summary>
        /// 剩余区域信息查询，默认有4个地下区域
        /// </summary>
        /// <returns>剩余区域信息列表</returns>
        ParkLotSurplusInfo GetParkLotSurplusInfo();

        /// <summary>
        /// 剩余区域信息查询
        /// </summary>
        /// <param name="areaId">区域Id</param>
        /// <returns></returns>
        List<ParkLotSurplusInfo> GetParkLotSurplusInfos(int areaId);

        /// <summary>
        /// 修改入场信息
        /// </summary>
        /// <param name="carIn"></param>
        /// <param name="newCard"></param>
        /// <param name="newLicensePlate"></param>
        /// <param name="operId"></param>
        /// <param name="operName"></param>
        /// <param name="wsNo"></param>
        /// <returns></returns>
        int UpdateParkInRecord(CarInModel carIn, ALROREN.Pub.Card.CardModel newCard,
                                        string newLicensePlate, int operId, string operName, string wsNo);

        /// <summary>
        /// 把摄像机识别到的车牌信息写入数据库
        /// </summary>
        /// <param name="licensePlate">车牌号码</param>
        /// <param name="groupNo">车牌来自哪一组区域类</param>
        /// <param name="imgPath">车牌来自哪一幅图片的路径</param>
        /// <param name="inDate">入场时间</param>
        /// <returns>成功则返回为True,失败则返回false</returns>
        bool UpdateParkIndataFromPls(string licensePlate, string groupNo, string imgPath, DateTime inDate);
        /// <summary>
        /// 把摄像机删除的车牌信息从数据库中删除
        /// </summary>
        /// <param name="licensePlate">车牌号码</param>
        /// <returns>成功则返回为True,失败则返回false</returns>
        bool UpdateParkIndataFromDelete(string licensePlate);


        /// <summary>
        /// 更新停车场INPARKDATA表中车牌信息的属性
        /// </summary>
        /// <param name="cardInId">数据库中行的ID</param>
        /// <param name="plateOperLog">识别结果的属性数字</param>
        /// <returns>成功则返回为True,失败则返回false</returns>
        bool UpdateParkInDataPlateOperLog(long cardInId, string plateOperLog);
        /// <summary>
        /// 更新停车场OUTRECORD表中车牌信息的属性
        /// </summary>
        /// <param name="cardInId">数据库中行的ID</param>
        /// <param name="plateOperLog">识别结果的属性数字</param>
        /// <returns>成功则返回为True,失败则返回false</returns>
        bool UpdateParkOutDataPlateOperLog(long cardInId, string plateOperLog);


        /// <summary>
        /// 获取停车场信息(首选根据停车场编号获取，在停车场编号无匹配的情况下，匹配停车场名)
        /// </summary>
        /// <param name="parkLotNo">停车场编号</param>
        /// <returns>停车场信息</returns>
        ParkLotModel GetParkLotInfo(string parkLotNo);
        /// <summary>
        /// 根据停车场名称获取停车场信息(已二维码方式返回)
        /// </summary>
        /// <param name="parkLotName">停车场名称</param>
        /// <returns>停车场信息</returns>
        ParkLotModel GetParkLotInfoByName(string parkLotName);
        /// <summary>
        /// 根据停车场名称获取停车场分组信息(以二维码方式返回)
        /// </summary>
        /// <param name="parkLotName">停车场名称</param>
        /// <returns>停车场信息</returns>
        ParkLotGroupModel GetParkLotGroupInfoByName(string parkLotName);

        /// <summary>
        /// 查找车辆停放的位置，小程序访问。
        /// </summary>
        /// <param name="condition">查询字符串</param>
        /// <returns></returns>
        CarPositionInfo GetCarPositionInfo(CarPositionInfo condition);

        /// <summary>
        /// 获取停车场状态信息
        /// </summary>
        /// <param name="condition">查询条件</param>
        /// <returns></returns>
        List<ParkLotStatusInfo> GetParkLotStatusInfos(ParkLotStatusInfo condition);

        /// <summary>
        /// 获取停车场分组状态信息
        /// </summary>
        /// <param name="condition">查询条件</param>
        /// <returns></returns>
        List<ParkLotGroupStatusInfo> GetParkLotGroupStatusInfos(ParkLotGroupStatusInfo condition);
        /// <summary>
        /// 获取停车场状态信息(供上传的数据，未来架构调整，将删除该接口)
        /// </summary>
        /// <param name="inoutFlag">车辆出入库标志</param>
        /// <returns></returns>
        List<ParkLotStatusInfo> GetUploadParkLotStatusInfos(int inoutFlag);

        /// <summary>
        /// 更新停车场车位状态发送状态
        /// </summary>
        /// <param name="parkLotName">停车场名称</param>
        /// <param name="sendStatus">发送状态</param>
        /// <returns></returns>
        int UpdateParkLotSendStatus(string parkLotName, int sendStatus);

        /// <summary>
        /// 修改停车场状态信息
        /// </summary>
        /// <param name="parkLotStatus">停车状态信息</param>
        /// <returns></returns>
        int UpdateParkLotStatus(ParkLotStatusInfo parkLotStatus);
        /// <summary>
        /// 添加停车场分组状态
        /// </summary>
        /// <param name="parkLotStatus"></param>
        /// <returns></returns>
        int AddParkLotGroupStatus(ParkLotGroupStatusInfo parkLotStatus);
        /// <summary>
        /// 该分组是否已存在
        /// </summary>
        /// <param name="groupNo">分组编号</param>
        /// <returns>true：已存在，false：不存在</returns>
        bool ExistsParkLotGroupInfo(string groupNo);
        /// <summary>
        /// 停车场是否存在
        /// </summary>
        /// <param name="parkLotNo">停车场编号</param>
        /// <returns></returns>
        bool ExistsParkLotInfo(string parkLotNo);
        /// <summary>
        /// 车辆标示(紧急等级)
        /// </summary>
        /// <param name="cardInId">CardInID</param>
        /// <returns></returns>
        string GetPlateColor(long cardInId);
    }

    /// <summary>
    /// 出入场上传状态
    /// </summary>
    public enum CarInOutUploadStatus : int
    {
        /// <summary>
        /// Undefined is -1 so it is never mistaken for a real state, and 0, Unsend, is the default
        /// for a new record.
        /// </summary>
        Undefined = -1,
        /// <summary>
        /// Rows in this state are the ones waiting to be uploaded.
        /// </summary>
        Unsend = 0,
        /// <summary>
        /// Set after the upload succeeds.
        /// </summary>
        Sended = 1,
        /// <summary>
        /// Marks a row that is being uploaded, so that another pass does not pick it up while the
        /// upload is in progress.
        /// </summary>
        Sending = 2,
        /// <summary>
        /// A failed upload keeps its own code so it can be told apart from a row that was never
        /// sent.
        /// </summary>
        SendFailed = 3,
    }
}
