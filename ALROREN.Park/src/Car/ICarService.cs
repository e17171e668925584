using System;
using System.Collections.Generic;
using System.Data;

namespace ALROREN.Park.Car
{
    /// <summary>
    /// Contract for vehicle, entry/exit record, parking space and blacklist data; implementations
    /// are used directly and are not exposed as a WCF contract, since no ServiceContract attribute
    /// is applied.
    /// </summary>
    public interface ICarService
    {
        List<AreaParamsModel> GetAreaInfo();

        #region Car_Type

        /// <summary>
        /// True when the car type is still referenced, which callers can check before deleting or
        /// changing it.
        /// </summary>
        bool IsCartypeBind(int carTypeId);
        CarTypeModel GetCartype(int carTypeId);
        List<CarTypeModel> GetCartype();
        /// <summary>
        /// Lets setup confirm that a default car type exists before cars are added without an
        /// explicit type.
        /// </summary>
        bool ExistsDefaultCarType();
        int UpdateCarType(CarTypeModel carType);
        /// <summary>
        /// The spelling "AddCarTyPe" is part of the contract and must stay as written for
        /// implementers and callers; it differs from AddCarType(string, int) below.
        /// </summary>
        int AddCarTyPe(CarTypeModel carType);
        /// <summary>
        /// Stores a pre-exit record for a car park; the returned int is the implementation's result
        /// count or id.
        /// </summary>
        int AddRalleRenPreCarOut(RallerenPreCarOutModel preCarOutModel);

        #endregion

        bool ExistsLicensePlate(string licensePlate);

        /// <summary>
        /// carType defaults to 0 when the caller does not pick a type.
        /// </summary>
        int AddCar(string cardNo, string licensePlate, int carBrandID, short carType = 0);
        /// <summary>
        /// The car is located by cardNo or licensePlate as the implementation decides; carType
        /// defaults to 0 just as in AddCar.
        /// </summary>
        int UpdateCar(string cardNo, string licensePlate, int carBrandID, short carType = 0);
        int AddCarType(string carTypeName, int carTariffId);
        /// <summary>
        /// Resolves a type name to its short id, which is the form AddCar and UpdateCar take.
        /// </summary>
        short GetCartypeIdFromCarType(string carTypeName);
        bool ExistsCarType(string cartypename);
        int DeleteCarType(string carTypeName);
        /// <summary>
        /// The overload without cardNo leaves the card binding as it is; the one below also rebinds
        /// the plate to cardNo.
        /// </summary>
        int ChangeCar(string oldLicensePlate, string newLicensePlate);
        int ChangeCar(string oldLicensePlate, string newLicensePlate, string cardNo);
        int DeleteCar(string licensePlate);
        /// <summary>
        /// Unlike DeleteCar, this keeps the car row and only clears its plate.
        /// </summary>
        int ClearLicensePlate(string licensePlate);
        int UpdateCardNo(string oldCardNo, string newCardNo);
        int UpdateCardNoByLicensePlate(string licensePlate, string newCardNo);
        CarModel GetCarByLicensePlate(string licensePlate);
        bool HasInPark(string licensePlate);
        /// <summary>
        /// Two lookups of the current in-park record share this name: one by openId plus plate, one
        /// by entry id.
        /// </summary>
        CarInModel GetCurrCarIn(string openId, string licensePlate);
        CarInModel GetCurrCarInByLicensePlate(string licensePlate);
        /// <summary>
        /// The parameter is named cardInId here; it is the entry record id used across the
        /// upload-status methods.
        /// </summary>
        CarInModel GetCurrCarIn(long cardInId);
        List<CarInModel> GetCurrCarInList(CarInConditionModel condition);
        List<CarInModel> GetCurrCarInListByCondition(CarInConditionModel condition);
        /// <summary>
        /// GetCarOut and GetCurrCarOut take the same id; the "Curr" form is the current-record
        /// variant, matching the naming of GetCurrCarIn.
        /// </summary>
        CarInModel GetCarOut(long cardInId);
        CarInModel GetCurrCarOut(long cardInId);
        /// <summary>
        /// 查询指定时间段内的入场信息及出场信息
        /// </summary>
        /// <param name="startDate">开始时间</param>
        /// <param name="includeStart">是否包含开始时间</param>
        /// <returns>指定时间段内的入场信息及出场信息集合</returns>
        List<CarInModel> GetCarInOut(DateTime startDate, bool includeStart);
        /// <summary>
        /// The overloads with lastTime limit the lookup to recent waiting payments; the unit of
        /// lastTime is set by the implementation.
        /// </summary>
        WaitPayModel GetLastWaitPay(int deviceId);
        WaitPayModel GetLastWaitPay(int deviceId, int lastTime);
        WaitPayModel GetLastWaitPay(string licensePlate, int lastTime);

        /// <summary>
        /// 获取车流量
        /// </summary>
        /// <param name="startTime">开始时间</param>
        /// <param name="endTime">结束时间</param>
        /// <returns></returns>
        TrafficModel GetTraffic(DateTime startTime, DateTime endTime);

        /// <summary>
        /// 获取指定车场余位数
        /// </summary>
        /// <param name="areaId">车场ID</param>
        /// <returns></returns>
        ParkLotSurplusInfo GetParkLotSurplusInfo(int areaId);

        /// <summary>
        /// 获取所有车场余位数
        /// </summary>
        /// <returns></returns>
        List<ParkLotSurplusInfo> GetParkLotSurplusInfos();
        /// <summary>
        /// Corrects an entry record's card and plate; operId, operName and wsNo identify who made
        /// the change and from which workstation.
        /// </summary>
        int UpdateParkInRecord(CarInModel carIn, ALROREN.Pub.Card.CardModel newCard, string newLicensePlate, int operId,
            string operName, string wsNo);
        /// <summary>
        /// Each upload flag has its own setter, so each one can be retried on its own.
        /// </summary>
        bool UpdateCarInUploaded(long cardInId, int status);
        bool UpdateCarInMinPicUploadStatus(long cardInId, int status);
        /// <summary>
        /// inDate is passed along with the id, which suggests the record is located by both.
        /// </summary>
        bool UpdateCarInMaxPicUploadStatus(long cardInId, DateTime inDate, int status);
        bool UpdateCarInDetailHasSend(long cardInId, int status);
        /// <summary>
        /// Updates entry data from a parking-space source with the group number, picture path and
        /// entry time.
        /// </summary>
        bool UpdateParkIndataFromPls(string licensePlate, string groupNo, string imgPath, DateTime inDate);
        bool UpdateParkIndataFromDelete(string licensePlate);
        /// <summary>
        /// The plate operation log is kept separately for in and out records, so each side must be
        /// updated on its own.
        /// </summary>
        bool UpdateParkInDataPlateOperLog(long cardInId, string plateOperLog);
        bool UpdateParkOutDataPlateOperLog(long cardInId, string plateOperLog);
        /// <summary>
        /// Parking spaces can be looked up by number or by name; groups only by name.
        /// </summary>
        ParkLotModel GetParkLotInfo(string parkLotNo);
        ParkLotModel GetParkLotInfoByName(string parkLotName);
        ParkLotGroupModel GetParkLotGroupInfoByName(string parkLotName);
        /// <summary>
        /// 获取指定状态的车位信息
        /// </summary>
        /// <param name="condition">查询条件</param>
        /// <returns></returns>
        CarPositionInfo GetCarPositionInfo(CarPositionInfo condition);
        /// <summary>
        /// 获取指定状态的车位信息集合
        /// </summary>
        /// <param name="condition">查询条件</param>
        /// <returns></returns>
        List<ParkLotStatusInfo> GetParkLotStatusInfos(ParkLotStatusInfo condition);

        /// <summary>
        /// 获取车位组状态集合
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        List<ParkLotGroupStatusInfo> GetParkLotGroupStatusInfos(ParkLotGroupStatusInfo condition);

        /// <summary>
        /// 读待上传的车位状态
        /// </summary>
        /// <param name="inoutFlag"> 1读入口车位 2读出口车位</param>
        /// <returns></returns>
        List<ParkLotStatusInfo> GetUploadParkLotStatusInfos(int inoutFlag);

        /// <summary>
        /// 车位状态上传成功时调
        /// </summary>
        /// <param name="parkLotName"></param>
        /// <param name="sendStatus"></param>
        /// <returns></returns>
        int UpdateParkLotSendStatus(string parkLotName, int sendStatus);

        /// <summary>
        /// Writes a space's current status; AddParkLotStatusChange below keeps the change history.
        /// </summary>
        int UpdateParkLotStatus(ParkLotStatusInfo parkLotStatus);
        int AddParkLotGroupStatus(ParkLotGroupStatusInfo parkLotStatus);
        /// <summary>
        /// Checks for an existing group before AddParkLotGroupStatus so that no duplicate group is
        /// created.
        /// </summary>
        bool ExistsParkLotGroupInfo(string groupNo);

        bool ExistsParkLotInfo(string parkLotNo);

        /// <summary>
        /// Unlike UpdateCar, carType has no default here and must be given.
        /// </summary>
        int UpdateCarByCardNo(string cardNo, string licensePlate, int carBrandID, short carType);

        /// <summary>
        /// Adds one history row per status change, with the plate and image that caused it.
        /// </summary>
        bool AddParkLotStatusChange(string parkLotNo, string plateNo, string imageUrl, int status, DateTime updateDate);

        //进出口缴费机初始化
        bool ExistsCar();

        #region 欠费种类车辆的操作方法
        /// <summary>
        /// 欠费车辆入库添加车辆费用状态表
        /// </summary>
        /// <param name="plateNo">车牌号</param>
        /// <param name="payStatus">缴费状态:0 未缴清 1 已缴清 默认0</param>
        /// <param name="crateDateTime">创建时间</param>
        /// <param name="plateColor">车牌颜色</param>
        /// <param name="payMethod">缴费方式 1网上缴费</param>
        /// <returns></returns>
        int AddNopswPayCar(string plateNo, int payStatus, DateTime crateDateTime, string plateColor = "", int payMethod=1);
        /// <summary>
        /// 欠费车辆来缴费更新缴费状态
        /// </summary>
        /// <param name="plateNo">车牌号</param>
        /// <param name="payStatus">缴费状态:0 未缴清 1 已缴清 默认0</param>
        /// <param name="signStatus">确认状态 0 未获取 1 已获取 默认0</param>
        /// <param name="plateColor">车牌颜色，用于车牌识别不出来的时候做辅助使用</param>
        /// <param name="payMethod">缴费方式 1网上缴费</param>
        /// <returns></returns>
        int UpdateNopswPayCar(string plateNo, int payStatus, int signStatus, string plateColor, int payMethod=1);
        /// <summary>
        /// Removes the arrears record, so that plate no longer has a payment state.
        /// </summary>
        int DeleteNopswPayCar(string plateNo);
        /// <summary>
        /// isForced controls whether the sync overwrites the stored state even when it already
        /// matches; payMethod defaults to 1, online payment.
        /// </summary>
        int SyncNopswPayCarStatus(bool isForced, string plateNo, int payStatus, int signStatus, string plateColor,
            int payMethod = 1);

        /// <summary>
        /// 根据车牌号获取车辆在实时库缴费状态
        /// </summary>
        /// <param name="plateNo"></param>
        /// <returns></returns>
        int GetNopswPayCarPayStatus(string plateNo);
        /// <summary>
        /// 检测车辆费用状态表中是否存在
        /// </summary>
        /// <param name="plateNo"></param>
        /// <returns></returns>
        bool ExistsNopswPayCar(string plateNo);
        /// <summary>
        /// 获取欠费车的收费标识（从欠费表中）
        /// </summary>
        /// <param name="lincensePlate"></param>
        /// <returns></returns>
        string GetCarRecordFlag(string lincensePlate);
        /// <summary>
        ///     获得车牌颜色
        /// </summary>
        /// <param name="plateNo"></param>
        /// <returns>存在则返回车牌颜色，不存在则返回空字符串</returns>
        string GetNopswPayPlateColor(string plateNo);
        /// <summary>
        /// The overload with autoId checks a specific blacklist or arrears entry; the one below
        /// checks the plate alone.
        /// </summary>
        bool ExistsPlateNo(string plateNo, long autoId);
        #endregion
        /// <summary>
        /// Checks by plate only, whatever the row.
        /// </summary>
        bool ExistsPlateNo(string plateNo);
        /// <summary>
        /// Blacklist entries are keyed by autoId, used in the update, delete and lookup methods
        /// that follow.
        /// </summary>
        bool ExistsAutoId(int autoId);
        /// <summary>
        /// The parameter name "parlBlackList" is kept as written.
        /// </summary>
        int UpdateParkBlackList(ParkBlackList parlBlackList);
        int AddParkBlackList(ParkBlackList parkBlackList);
        /// <summary>
        /// DeleteParkBlackList removes the row; DelSetStatus instead marks it deleted at
        /// delDateTime.
        /// </summary>
        int DeleteParkBlackList(int autoId); 
        /// <summary>
        /// Marks the entry as deleted at the given time without removing the row.
        /// </summary>
        int DelSetStatus(DateTime delDateTime, int autoId);
        /// <summary>
        /// Lookup by plate narrowed by autoId, since one plate can have several blacklist entries.
        /// </summary>
        ParkBlackList GetBlackListByPlateNo(string plateNo, long autoId);
        ParkBlackList GetBlackListByAutoID(int autoID);
        /// <summary>
        /// Checks that the referenced remark exists before it is set on a blacklist entry.
        /// </summary>
        bool ExistsBlackRemark(int blackRemarkId); 
        /// <summary>
        /// Checks that the referenced hint exists before it is set on a blacklist entry.
        /// </summary>
        bool ExistsBlackHint(int blackHintId); 
        /// <summary>
        /// Finds a blacklist id for a plate within a time window.
        /// </summary>
        long GetAutoId(DateTime stTime, DateTime endTime, string plateNo);

        /// <summary>
        /// 获取进出场记录，每次调用返回指定时间段内的数据，时间段为上次获取的截止时间至当前时间
        /// </summary>
        /// <param name="count"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <returns></returns>
        List<CarOutDetailModel> GetParkInOutDetailList(int count,
                                                        DateTime startTime, DateTime endTime);
        /// <summary>
        /// 切费接口使用，返回出场记录
        /// </summary>
        /// <param name="isTemporary">是否临时车</param>
        /// <param name="count">记录数</param>
        /// <returns></returns>
        List<CarOutDetailModel> GetParkInOutDetailListByType(bool isTemporary, int count);
        /// <summary>
        /// Each upload stage has its own flag, so a failed stage can be retried without redoing the
        /// others.
        /// </summary>
        bool UpdateInOutDataDetailHasSend(long autoId);
        /// <summary>
        /// Links a detail record to its history row through recordId and the parking id.
        /// </summary>
        bool UpdateInOutDataDetailHistory(long recordId, long cardInOutId);
        bool UpdateInOutDataDetailStatus(long cardInOutId);
        int UpdateCarOutDetailUploadStatus(long autoId, int uploadStatus);
        /// <summary>
        /// Located by entry id plus entry time, as in UpdateCarInMaxPicUploadStatus.
        /// </summary>
        bool UpdateCarInOutDetailUploadStatus(long cardInId, DateTime inDatetime, int uploadStatus);
        /// <summary>
        /// Sets the upload status of the exit data record; UpdateCarOutDetailUploadStatus sets it
        /// on the detail record.
        /// </summary>
        int UpdateCarOutDataUploadStatus(long autoId, int uploadStatus);
        /// <summary>
        /// Sets the upload status of an entry record chosen by autoId.
        /// </summary>
        int UpdateUploadInDataRecord(long autoId, int uploadStatus);


        /// <summary>
        /// 获取出场记录
        /// </summary>
        /// <param name="autoId"></param>
        /// <returns></returns>
        CarOutDetailModel GetCarOutDetail(long autoId);

        /// <summary>
        /// 获取一个IC卡的最后一条出场记录
        /// </summary>
        /// <param name="cardNo"></param>
        /// <returns></returns>
        CarOutModel GetLastCarOutByCardNo(string cardNo);

        /// <summary>
        /// 获取一个IC卡的最后一条历史出场记录
        /// </summary>
        /// <param name="cardNo"></param>
        /// <returns></returns>
        CarOutModel GetLastCarOutHistoryByCardNo(string cardNo);

        /// <summary>
        /// 获取一个识别号的最后一条出场记录
        /// </summary>
        /// <param name="userNo"></param>
        /// <returns></returns>
        CarOutModel GetLastCarOutByUserNo(string userNo);
        /// <summary>
        /// 获取车辆进出场记录
        /// </summary>
        /// <param name="licensePlate"></param>
        /// <returns></returns>     
        CarOutModel GetLastCarOutByLicensePlate(string licensePlate);
        /// <summary>
        /// 获取出场记录
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        List<CarOutModel> GetCarOutList(CarOutConditionModel condition);

        /// <summary>
        /// 获取出场记录
        /// </summary>
        /// <param name="seqNo">出场记录ID</param>        
        /// <returns></returns>
        List<CarOutDetailModel> GetCarOutDetailList(long seqNo);
        /// <summary>
        /// 根据流水号查询出场记录
        /// </summary>
        /// <param name="billSN"></param>
        /// <returns></returns>
        CarOutDetailModel GetCarOutDetail(string billSN);

        /// <summary>
        /// 历史进出场记录查询 这个函数为bs专用;2161088 历史进出场记录车辆类型为1类型的不查询出来
        /// </summary>
        /// <param name="dataCount">查询数量上限</param>
        /// <param name="inOut">进出类型</param>
        /// <param name="beginDate">开始时间</param>
        /// <param name="endDate">结束时间</param>
        /// <returns></returns>
        List<CarOutModel> GetCarInOutHistory(int dataCount, int inOut, DateTime beginDate, DateTime endDate);
        /// <summary>
        /// 按期望字段查询进出场数据
        /// </summary>
        /// <param name="dataCount"></param>
        /// <param name="field"></param>
        /// <param name="fieldValue"></param>
        /// <returns></returns>
        List<CarOutModel> GetParkInOutDataByField(int dataCount, string field, string fieldValue);

        /// <summary>
        /// 优化查询
        /// </summary>
        /// <param name="dataCount"></param>
        /// <param name="field"></param>
        /// <param name="fieldValue"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <returns></returns>
        List<CarOutModel> GetCarOutByDataCountExt(int dataCount,
                                                string field,
                                                string fieldValue,
                                                DateTime startTime,
                                                DateTime endTime);

        /// <summary>
        /// 获取未上传出场记录
        /// </summary>
        /// <param name="dataCount">记录数</param>
        /// <returns></returns>
        List<CarOutModel> GetUploadCarOutByDataCount(int dataCount);

        /// <summary>
        /// 获取未上传出场记录 
        /// </summary>
        /// <param name="dataCount">记录数</param>
        /// <returns></returns>
        List<CarOutModel> GetUploadCarOutByDataCount(int dataCount, DateTime startTime, DateTime endTime);

        /// <summary>
        /// 查询未上报入场记录
        /// </summary>
        /// <param name="dataCount"></param>
        /// <returns></returns>
        List<CarOutModel> GetDeleteParkOutList(int dataCount);
        /// <summary>
        /// 删除未上报入场记录后，更新自动发送字段
        /// </summary>
        /// <param name="cardInOutID"></param>
        /// <returns></returns>
        bool UpdateDeleteParkOutSendflag(long cardInOutID);
        /// <summary>
        /// 获取异步上传的出场数据
        /// </summary>
        /// <returns></returns>
        List<CarOutDetailModel> GetAsyncUploadCarOutDetails();

        /// <summary>
        /// 查询上传失败的出场数据
        /// </summary>
        /// <returns></returns>
        List<CarOutDetailModel> GetFailedUploadCarOutDetails();

        /// <summary>
        /// Takes the id as a string, unlike the long ids elsewhere; callers must format it
        /// themselves.
        /// </summary>
        bool UpdateDeleteParkOutStatus(string CardInOutID);

        /// <summary>
        /// 移动支付牌照校正记录
        /// </summary>
        /// <returns>牌照校正记录列表</returns>
        List<CarOutModel> GetPlateEditCarList();
        /// <summary>
        /// 获取出场记录
        /// </summary>
        /// <param name="licensePlate"></param>
        /// <returns></returns>
        CarOutDetailModel GetCarOutDetailByLicensePlate(string licensePlate);
        /// <summary>
        /// Returns one detail for a parking id; the method below returns every detail row for it.
        /// </summary>
        CarOutDetailModel GetCarOutDetailByCardInOutID(long CardInOutID);
        List<CarOutDetailModel> GetCarOutDetailListByCardInOutID(long CardInOutID);
        /// <summary>
        /// carOutDate is passed as a string, so its format must match what the implementation
        /// parses.
        /// </summary>
        bool UpdateUploadPrevCarOutData(string carNo, string carOutDate);
        /// <summary>
        /// Located by parking id plus exit time, matching the entry-side
        /// UpdateCarInMaxPicUploadStatus.
        /// </summary>
        bool UpdateCarOutMaxPicUploadStatus(long cardInOutId, DateTime outDate, int status);

        #region 出入场图片相关

        /// <summary>
        /// 发送碰撞数据之后，再发送图片路径
        /// </summary>
        /// <param name="licensePlate"></param>
        /// <param name="inOut"></param>
        /// <param name="cardInOutId"></param>
        /// <param name="carInOutDate"></param>
        /// <returns></returns>
        bool UpdateUploadCarInOutHistoryStatus(string licensePlate, int inOut,
                                                    long cardInOutId, DateTime carInOutDate);

        /// <summary>
        /// 获取按日统计数据
        /// </summary>
        /// <returns></returns>
        DataTable GetDayInOutData();

        #endregion

        /// <summary>
        /// 获取车辆类型
        /// </summary>
        /// <param name="carTypeId"></param>
        /// <returns></returns>
        string GetCarTypeName(int carTypeId);

        /// <summary>
        /// 获取缴费记录
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        List<CarOutDetailModel> GetCarOutChargeList(CarOutDetailConditionModel condition);

        /// <summary>
        /// Looks up the exit assigned to a plate; GetDeviceId returns its device number.
        /// </summary>
        string GetExitId(string plate);

        /// <summary>
        /// Returns the device id linked to the plate; what comes back when there is none is up to
        /// the implementation.
        /// </summary>
        int GetDeviceId(string plate);

        /// <summary>
        /// 切费专用上传车牌接口
        /// </summary>
        /// <param name="typeId"></param>
        /// <param name="topNum"></param>
        /// <returns></returns>
        List<CarOutModel> GetUploadParkInOut(int typeId, int topNum);

        /// <summary>
        /// typeId picks the record kind, as in GetUploadParkInOut; ids here are int while elsewhere
        /// they are long.
        /// </summary>
        bool ExistParkInOutByCardInOutID(int typeId, int cardInOutID);

        /// <summary>
        /// Marks the record as uploaded once the push with the same typeId succeeds.
        /// </summary>
        bool UpdateParkInOutUploadStatus(int typeId, int cardInOutID);

        /// <summary>
        /// 获取指定车牌号的入场图集
        /// </summary>
        /// <param name="typeId"></param>
        /// <param name="listCardInOutID"></param>
        /// <returns></returns>
        List<CarOutDetailModel> GetUploadParkInOutDetail(int typeId, List<int> listCardInOutID);

        /// <summary>
        /// Checks for an existing detail before a push so that it is not sent twice.
        /// </summary>
        bool ExistParkInOutDetailByCardInOutID(int typeId, int autoId);

        /// <summary>
        /// 获取某次停车记录的费用信息
        /// </summary>
        /// <param name="cardInId">入场记录ID</param>
        /// <param name="sourceType">数据类型 1:实时表获取 2:历史表获取</param>
        /// <returns></returns>
        CarOutDetailModel GetCarOutDetail(long cardInId, int sourceType);

        /// <summary>
        /// 获取车牌颜色
        /// </summary>
        /// <param name="cardInId"></param>
        /// <returns></returns>
        string GetPlateColor(long cardInId);

        /// <summary>
        /// 获取未上传的月卡在线缴费记录
        /// </summary>
        /// <returns></returns>        
        List<ALROREN.Center.WSModel.MonthlyCardOnlinePayModel> GetMonthlyCardOnlinePays();
        /// <summary>
        /// Marks an online monthly payment as uploaded; autoId comes from GetMonthlyCardOnlinePays.
        /// </summary>
        int UpdateMonthlyCardOnlinePayUploadStatus(int autoId, int uploadStatus);
    }
}
