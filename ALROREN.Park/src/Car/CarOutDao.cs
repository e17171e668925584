using System;
using System.Collections.Generic;
using System.Data;
using TordeNia.Common;
using ALROREN.Pub.Card;

namespace ALROREN.Park.Car
{
    /// <summary>
    /// 出场操作类
    /// </summary>
    public interface CarOutDao
    {
        /// <summary>
        /// 根据自动ID获取CarOutDetailModel实体类型
        /// </summary>
        /// <param name="autoId"></param>
        /// <returns></returns>
        CarOutDetailModel GetCarOutDetail(long autoId);

        /// <summary>
        /// 根据卡号获取最近的出场数据
        /// </summary>
        /// <param name="cardNo">卡号</param>
        /// <returns>出场数据实体</returns>
        CarOutModel GetLastCarOutByCardNo(string cardNo);

        /// <summary>
        /// 根据卡号获取当前和历史最近的出场数据
        /// </summary>
        /// <param name="cardNo">卡号</param>
        /// <returns>出场数据实体</returns>
        CarOutModel GetLastCarOutHistoryByCardNo(string cardNo);
        /// <summary>
        /// 通过车主编号获取当前车主信息
        /// </summary>
        /// <param name="userNo">车主编号</param>
        /// <returns></returns>
        CarOutModel GetLastCarOutByUserNo(string userNo);

        /// <summary>
        /// 根据车牌获取最近的出场数据
        /// </summary>
        /// <param name="licensePlate">车牌号</param>
        /// <returns>出场数据实体</returns>
        CarOutModel GetLastCarOutByLicensePlate(string licensePlate);

        /// <summary>
        /// 获取出场集合
        /// </summary>
        /// <param name="condition">查询条件</param>
        /// <returns></returns>
        List<CarOutModel> GetCarOutList(CarOutConditionModel condition);
        /// <summary>
        /// 根据计费记录表seqno获取出场详细集合
        /// </summary>
        /// <param name="seqNo">计费记录表seqno</param>
        /// <returns></returns>
        List<CarOutDetailModel> GetCarOutDetailList(long seqNo);

        /// <summary>
        /// 获取出场详细数据
        /// </summary>
        /// <param name="billSN">编号</param>
        /// <returns></returns>
        CarOutDetailModel GetCarOutDetail(string billSN);

        /// <summary>
        /// 获出入场历史记录
        /// </summary>
        /// <param name="dataCount"></param>
        /// <param name="inOut">出入场标识:0：入场，1：出场</param>
        /// <param name="beginDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        List<CarOutModel> GetCarInOutHistory(int dataCount, int inOut, DateTime beginDate, DateTime endDate);

        /// <summary>
        /// 根据条件返回出场数据集
        /// </summary>
        /// <param name="dataCount"></param>
        /// <param name="field"></param>
        /// <param name="fieldValue"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <returns></returns>
        List<CarOutModel> GetCarOutByDataCountExt(int dataCount, string field, string fieldValue, DateTime startTime, DateTime endTime);

        /// <summary>
        /// 根据条件返回入场集
        /// </summary>
        /// <param name="dataCount"></param>
        /// <param name="field"></param>
        /// <param name="fieldValue"></param>
        /// <returns></returns>
        List<CarOutModel> GetParkInOutDataByField(int dataCount, string field, string fieldValue);

        /// <summary>
        /// 获取待上传的出场记录集
        /// </summary>
        /// <param name="dataCount"></param>
        /// <returns></returns>
        List<CarOutModel> GetUploadCarOutByDataCount(int dataCount);

        /// <summary>
        /// 获取待上传的出场记录集
        /// </summary>
        /// <param name="dataCount"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <returns></returns>
        List<CarOutModel> GetUploadCarOutByDataCount(int dataCount, DateTime startTime, DateTime endTime);

        /// <summary>    
        /// 获取修改的车牌信息数据
        /// </summary>
        /// <returns></returns>
        List<CarOutModel> GetPlateEditCarList();

        /// <summary>
        /// 删除设置错误的入场表
        /// </summary>
        /// <param name="dataCount"></param>
        /// <returns></returns>
        List<CarOutModel> GetDeleteParkOutList(int dataCount);
        /// <summary>
        /// 修改删除入场记录状态
        /// </summary>
        /// <param name="cardInOutID"></param>
        /// <returns></returns>
        bool UpdateDeleteParkOutSendflag(long cardInOutID);

        /// <summary>
        /// 获取异步的出场详细集合
        /// </summary>
        /// <returns></returns>
        List<CarOutDetailModel> GetAsyncUploadCarOutDetails();

        /// <summary>
        /// 获取上传失败的出场详细集合
        /// </summary>
        /// <returns></returns>
        List<CarOutDetailModel> GetFailedUploadCarOutDetails();

        /// <summary>
        /// 获取出入场详细集合
        /// </summary>
        /// <param name="count">数量</param>
        /// <param name="startTime">开始时间</param>
        /// <param name="endTime">结束时间</param>
        /// <returns></returns>
        List<CarOutDetailModel> GetParkInOutDetailList(int count, DateTime startTime, DateTime endTime);

        /// <summary>
        /// 根据临时车标识获取出入场详细集合
        /// </summary>
        /// <param name="isTemporary">是否临时</param>
        /// <param name="count">查询数量</param>
        /// <returns></returns>
        List<CarOutDetailModel> GetParkInOutDetailListByType(bool isTemporary, int count);
        #region 出入场上传后的更新

        /// <summary>
        /// 更新出入场详细的上传状态
        /// </summary>
        /// <param name="autoId">出入场详细的自增ID</param>
        /// <returns>是否成功</returns>
        bool UpdateInOutDataDetailHasSend(long autoId);

        /// <summary>
        /// 更新出入场详细历史记录
        /// </summary>
        /// <param name="recordId">出入场详细的自增ID</param>
        /// <param name="cardInOutId">出入场记录ID</param>
        /// <returns></returns>
        bool UpdateInOutDataDetailHistory(long recordId, long cardInOutId);

        /// <summary>
        /// 更新出入场详细状态 To 已历史上传
        /// </summary>
        /// <param name="cardInOutId">出入场记录ID</param>
        /// <returns></returns>
        bool UpdateInOutDataDetailStatus(long cardInOutId);
        /// <summary>
        /// 修改删除入场记录状态
        /// </summary>
        /// <param name="CardInOutID"></param>
        /// <returns></returns>
        bool UpdateDeleteParkOutStatus(string CardInOutID);
        #endregion

        /// <summary>
        /// 获取当天心流量
        /// </summary>
        /// <returns></returns>
        DataTable GetDayInOutData();

        /// <summary>
        /// 根据车牌号获取数据
        /// </summary>
        /// <param name="licensePlate"></param>
        /// <returns></returns>
        CarOutDetailModel GetCarOutDetailByLicensePlate(string licensePlate);

        /// <summary>
        /// 如果一辆车在流水里存在多次出场记录，只取时间最接近的那条记录
        /// </summary>
        /// <param name="CardInOutID"></param>
        /// <returns></returns>
        CarOutDetailModel GetCarOutDetailByCardInOutID(long CardInOutID);
        /// <summary>
        /// 获取出入场记录
        /// </summary>
        /// <param name="CardInOutID">出场记录ID</param>
        /// <returns></returns>
        List<CarOutDetailModel> GetCarOutDetailListByCardInOutID(long CardInOutID);

        #region 出场上传

        /// <summary>
        /// 更新上传出场时间
        /// </summary>
        /// <param name="carNo"></param>
        /// <param name="carOutDate"></param>
        /// <returns></returns>
        bool UpdateUploadPrevCarOutData(string carNo, string carOutDate);

        /// <summary>
        /// 更新出场最大图片的图片上传状态
        /// </summary>
        /// <param name="cardInOutId"></param>
        /// <param name="outDate"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        bool UpdateCarOutMaxPicUploadStatus(long cardInOutId, System.DateTime outDate, int status);

        /// <summary>
        /// 修改流水历史表发送状态
        /// </summary>
        /// <param name="licensePlate"></param>
        /// <param name="inOut"></param>
        /// <param name="cardInOutId"></param>
        /// <param name="carInOutDate"></param>
        bool UpdateUploadCarInOutHistoryStatus(string licensePlate, int inOut, long cardInOutId, System.DateTime carInOutDate);

        /// <summary>
        /// 修改出入场详细状态
        /// </summary>
        /// <param name="autoId"></param>
        /// <param name="uploadStatus"></param>
        /// <returns></returns>
        int UpdateCarOutDetailUploadStatus(long autoId, int uploadStatus);

        /// <summary>
        /// 更新出入场详情上传状态(微信服务端使用)
        /// </summary>
        /// <param name="cardInId"></param>
        /// <param name="inDatetime"></param>
        /// <param name="uploadStatus"></param>
        /// <returns></returns>
        bool UpdateCarInOutDetailUploadStatus(long cardInId, System.DateTime inDatetime, int uploadStatus);

        /// <summary>
        /// 修改流水上传状态
        /// </summary>
        /// <param name="autoId"></param>
        /// <param name="uploadStatus"></param>
        /// <returns></returns>
        int UpdateCarOutDataUploadStatus(long autoId, int uploadStatus);

        /// <summary>
        /// 修改入场详细状态
        /// </summary>
        /// <param name="autoId"></param>
        /// <param name="uploadStatus"></param>
        /// <returns></returns>
        int UpdateUploadInDataRecord(long autoId, int uploadStatus);

        /// <summary>
        /// 根据车牌类型Id获取车牌类型名称
        /// </summary>
        /// <param name="carTypeId"></param>
        /// <returns></returns>
        string GetCarTypeName(int carTypeId);

        /// <summary>
        /// 获取待上传的出入表数据
        /// </summary>
        /// <param name="typeId">1:入场，2：出场</param>
        /// <param name="topNum">数量</param>
        /// <returns></returns>
        List<CarOutModel> GetUploadParkInOut(int typeId, int topNum);

        /// <summary>
        /// 根据出入场记录Id判断出入场记录是否存在
        /// </summary>
        /// <param name="typeId">1:入场，2：出场</param>
        /// <param name="cardInOutID">出入场记录Id</param>
        /// <returns>true：存在，false：不存在</returns>
        bool ExistParkInOutByCardInOutID(int typeId, int cardInOutID);

        /// <summary>
        /// 修改出入场记录上传状态为已上传
        /// </summary>
        /// <param name="typeId">1:入场，2：出场</param>
        /// <param name="cardInOutID">出入场ID</param>
        /// <returns></returns>
        bool UpdateParkInOutUploadStatus(int typeId, int cardInOutID);

        /// <summary>
        /// 获取待上传的出入表详细
        /// </summary>
        /// <param name="typeId">1:入场详细，2：出场详细</param>
        /// <param name="listCardInOutID">出入场自动增长ID列表</param>
        /// <returns>出入场详细列表</returns>
        List<CarOutDetailModel> GetUploadParkInOutDetail(int typeId, List<int> listCardInOutID);

        /// <summary>
        /// 待上传出入场详细是否存在
        /// </summary>
        /// <param name="typeId">1：入场详细，2：出场详细</param>
        /// <param name="autoId">记录自动增长ID</param>
        /// <returns></returns>
        bool ExistParkInOutDetailByCardInOutID(int typeId, int autoId);

        #endregion
        #region 关车成功后显示入场内容
        /// <summary>
        /// 关車成功后要顯示出場的資料
        /// </summary>
        /// <param name="cardInId"></param>
        /// <param name="sourceType">0:本地，其他异地</param>
        /// <returns></returns>
        CarOutDetailModel GetCarOutDetail(long cardInId,int sourceType);
        #endregion
        #region 收费记录查询
        /// <summary>
        /// 获取收费记录集
        /// </summary>
        /// <param name="condition">查询条件</param>
        /// <returns></returns>
        List<CarOutDetailModel> GetCarOutChargeList(CarOutDetailConditionModel condition);
        #endregion
        /// <summary>
        /// 获取车辆ExitID
        /// </summary>
        /// <param name="plate">车牌号</param>
        /// <returns></returns>
        string GetExitId(string plate);

        /// <summary>
        /// 获取车辆入场控制器ID
        /// </summary>
        /// <param name="plate">车牌号</param>
        /// <returns></returns>
        int GetDeviceId(string plate);
    }
}
