using System;
using System.Collections.Generic;
using System.ServiceModel;
using ALROREN.Center.WSModel;


namespace ALROREN.Park.Car
{
    /// <summary>
    /// 车辆数据访问对象接口
    /// </summary>
    public interface CarDao
    {
        /// <summary>
        /// 获取区域信息
        /// </summary>
        /// <returns></returns>
        List<AreaParamsModel> GetAreaInfo();

        /// <summary>
        /// 判断车辆类型是否被绑定
        /// </summary>
        /// <param name="carTypeId">车辆类型ID</param>
        /// <returns>true：车辆类型已经被绑绑定，false：尚未被绑定</returns>
        bool IsCartypeBind(int carTypeId);

        /// <summary>
        /// 根据车辆类型ID获取车辆类型数据
        /// </summary>
        /// <param name="carTypeId"></param>
        /// <returns></returns>
        CarTypeModel GetCartype(int carTypeId);

        /// <summary>
        /// 获取未绑定车辆类型
        /// </summary>
        /// <returns></returns>
        List<CarTypeModel> GetCartype();

        /// <summary>
        /// 判断默认车辆类型是否存在
        /// </summary>
        /// <returns></returns>
        bool ExistsDefaultCarType();

        /// <summary>
        /// 修改车辆类型
        /// </summary>
        /// <param name="carType">车辆类型实体</param>
        /// <returns>大于0：成功；0：没有成功修改；异常：操作失败</returns>
        int UpdateCarType(CarTypeModel carType);

        /// <summary>
        /// 新增车辆类型
        /// </summary>
        /// <param name="carType">车辆类型实体</param>
        /// <returns>大于0：成功；0：没有成功添加；异常：操作失败</returns>
        int AddCarTyPe(CarTypeModel carType);

        /// <summary>
        /// 新增预出场记录
        /// </summary>
        /// <param name="preCarOutModel">预出场实体</param>
        /// <returns>大于0：成功；0：没有成功添加；异常：操作失败</returns>
        int AddRalleRenPreCarOut(RallerenPreCarOutModel preCarOutModel);

        /// <summary>
        /// 新增车辆类型
        /// </summary>
        /// <param name="carTypeName">车辆名称</param>
        /// <param name="carTariffId">计费标定</param>
        /// <returns>大于0：成功；0：没有成功添加；异常：操作失败</returns>
        int AddCarType(string carTypeName, int carTariffId);

        /// <summary>
        /// 根据车辆类型数据获取车辆类型ID
        /// </summary>
        /// <param name="carTypeName">车辆名称</param>
        /// <returns>小于等于0：车辆类型不存在；大于0：车辆类型ID</returns>
        short GetCartypeIdFromCarType(string carTypeName);

        /// <summary>
        /// 判断车辆类型是否存在
        /// </summary>
        /// <param name="cartypename">车辆名称</param>
        /// <returns>true：存在，false：不存在</returns>
        bool ExistsCarType(string cartypename);

        /// <summary>
        /// 删除车型数据
        /// </summary>
        /// <param name="carTypeName">车型名称</param>
        /// <returns>大于0：删除成功；0：没有删除成功；异常：删除失败</returns>
        int DeleteCarType(string carTypeName);

        /// <summary>
        /// 判断车牌号是否存在
        /// </summary>
        /// <param name="licensePlate">车牌号</param>
        /// <returns></returns>
        bool ExistsLicensePlate(string licensePlate);

        /// <summary>
        /// 新增车辆
        /// </summary>
        /// <param name="cardNo">卡号</param>
        /// <param name="licensePlate">车牌</param>
        /// <param name="carBrandID">车辆品牌</param>
        /// <param name="carType">车型</param>
        /// <returns></returns>
        int AddCar(string cardNo, string licensePlate, int carBrandID, short carType = 0);

        /// <summary>
        /// 保存车主卡信息
        /// </summary>
        /// <param name="cardNo">卡号</param>
        /// <param name="licensePlate">车牌</param>
        /// <param name="carBrandID">车辆品牌</param>
        /// <param name="carType">车型</param>
        /// <returns></returns>
        int UpdateCar(string cardNo, string licensePlate, int carBrandID, short carType = 0);

        /// <summary>
        /// 更改车牌
        /// </summary>
        /// <param name="oldLicensePlate">原车牌</param>
        /// <param name="newLicensePlate">新车牌</param>
        /// <returns></returns>
        int ChangeCar(string oldLicensePlate, string newLicensePlate);

        /// <summary>
        /// 更改车牌
        /// </summary>
        /// <param name="oldLicensePlate">原车牌</param>
        /// <param name="newLicensePlate">新车牌</param>
        /// <param name="cardNo">卡号</param>
        /// <returns></returns>
        int ChangeCar(string oldLicensePlate, string newLicensePlate, string cardNo);

        /// <summary>
        /// 删除车辆
        /// </summary>
        /// <param name="licensePlate"></param>
        /// <returns></returns>
        int DeleteCar(string licensePlate);

        /// <summary>
        /// 清空车牌
        /// </summary>
        /// <param name="licensePlate"></param>
        /// <returns></returns>
        int ClearLicensePlate(string licensePlate);

        /// <summary>
        /// 更改卡号
        /// </summary>
        /// <param name="oldCardNo"></param>
        /// <param name="newCardNo"></param>
        /// <returns></returns>
        int UpdateCardNo(string oldCardNo, string newCardNo);

        /// <summary>
        /// 根据车牌更新卡号
        /// </summary>
        /// <param name="licensePlate"></param>
        /// <param name="newCardNo"></param>
        /// <returns></returns>
        int UpdateCardNoByLicensePlate(string licensePlate, string newCardNo);

        /// <summary>
        /// 根据车牌号获取数据
        /// </summary>
        /// <param name="licensePlate"></param>
        /// <returns></returns>
        CarModel GetCarByLicensePlate(string licensePlate);
       

        /// <summary>
        /// 根据组编号获取车牌列表
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        string[] GetCarListByGroupID(int groupId);

        /// <summary>
        /// 根据车牌判断是否在停车场里
        /// </summary>
        /// <param name="licensePlate">车牌</param>
        /// <returns>true：在场，false：不在场</returns>
        bool HasInPark(string licensePlate);

        /// <summary>
        /// 根据卡号更新信息
        /// </summary>
        /// <param name="cardNo">卡号</param>
        /// <param name="licensePlate">车牌</param>
        /// <param name="carBrandId">品牌Id</param>
        /// <param name="carType">车辆类型</param>
        /// <returns></returns>
        int UpdateCarByCardNo(string cardNo, string licensePlate, int carBrandId, short carType);

        /// <summary>
        /// 判断是因存在车辆
        /// </summary>
        /// <returns>true：存在，false：不存在</returns>
        bool ExistsCar();

        /// <summary>
        /// 根据车牌获取车辆档案
        /// </summary>
        /// <param name="lincensePlate"></param>
        /// <returns></returns>
        string GetCarRecordFlag(string lincensePlate);

        /// <summary>
        /// 通过车牌获取支付颜色
        /// </summary>
        /// <param name="plateNo"></param>
        /// <returns></returns>
        string GetNopswPayPlateColor(string plateNo);

        /// <summary>
        /// 添加车位状态变更记录
        /// </summary>
        /// <param name="parkLotNo"></param>
        /// <param name="plateNo"></param>
        /// <param name="imageUrl"></param>
        /// <param name="status"></param>
        /// <param name="updateDate"></param>
        /// <returns></returns>
        bool AddParkLotStatusChange(string parkLotNo, string plateNo, string imageUrl, int status, DateTime updateDate);

        /// <summary>
        /// 添加免密支付车辆
        /// </summary>
        /// <param name="plateNo">车牌号</param>
        /// <param name="payStatus">要设置允许支付状态</param>
        /// <param name="crateDateTime">创建时间</param>
        /// <param name="plateColor">车牌颜色</param>
        /// <param name="payMethod">支付方式:1:支付宝支付,2:微信支付</param>
        /// <returns></returns>
        int AddNopswPayCar(string plateNo, int payStatus, DateTime crateDateTime, string plateColor = "", int payMethod = 1);

        /// <summary>
        /// 修改免密缴费车牌数据
        /// </summary>
        /// <param name="plateNo"></param>
        /// <param name="payStatus"></param>
        /// <param name="signStatus"></param>
        /// <param name="plateColor"></param>
        /// <param name="payMethod">1:支付宝支付,2:微信支付</param>
        /// <returns>-1：参数错误；-2：车牌和支付方式不一致；-3：付款方式错误</returns>
        int UpdateNopswPayCar(string plateNo, int payStatus, int signStatus, string plateColor, int payMethod = 1);

        /// <summary>
        /// 删除免密车辆
        /// </summary>
        /// <param name="plateNo"></param>
        /// <returns></returns>
        int DeleteNopswPayCar(string plateNo);

        /// <summary>
        /// 通过车牌获取签约状态
        /// </summary>
        /// <param name="plateNo">车牌号</param>
        /// <returns></returns>
        int GetNopswPayCarPayStatus(string plateNo);

        /// <summary>
        /// 通过车牌判断是否存在
        /// </summary>
        /// <param name="plateNo"></param>
        /// <returns></returns>
        bool ExistsNopswPayCar(string plateNo);

        /// <summary>
        /// 该车牌是否重复
        /// </summary>
        /// <param name="plateNo">车牌</param>
        /// <param name="autoId">ID</param>
        /// <returns>true：重复，false：不重复</returns>
        bool ExistsPlateNo(string plateNo, long autoId);

        /// <summary>
        /// 验证车牌号是否存在
        /// </summary>
        /// <param name="plateNo"></param>
        /// <returns>true：存在，false：不存在</returns>
        bool ExistsPlateNo(string plateNo);

        /// <summary>
        /// 验证自动ID是否存在
        /// </summary>
        /// <param name="autoId"></param>
        /// <returns>true：存在，false：不存在</returns>
        bool ExistsAutoId(int autoId);

        /// <summary>
        /// 修改黑名单
        /// </summary>
        /// <param name="parlBlackList"></param>
        /// <returns></returns>
        int UpdateParkBlackList(ParkBlackList parlBlackList);

        /// <summary>
        /// 添加黑名单
        /// </summary>
        /// <param name="parkBlackList"></param>
        /// <returns></returns>
        int AddParkBlackList(ParkBlackList parkBlackList);

        /// <summary>
        /// 删除黑名单
        /// </summary>
        /// <param name="autoId"></param>
        /// <returns></returns>
        int DeleteParkBlackList(int autoId);

        /// <summary>
        /// 解除车辆禁止入场
        /// </summary>
        /// <param name="delDateTime">解除时间</param>
        /// <param name="autoId">记录ID</param>
        /// <returns></returns>
        int DelSetStatus(DateTime delDateTime, int autoId);

        /// <summary>
        /// 根据车牌号获取黑名单实体
        /// </summary>
        /// <param name="plateNo"></param>
        /// <param name="autoId"></param>
        /// <returns></returns>
        ParkBlackList GetBlackListByPlateNo(string plateNo, long autoId);

        /// <summary>
        /// 根据自动Id获取黑名单实体
        /// </summary>
        /// <param name="autoID"></param>
        /// <returns></returns>
        ParkBlackList GetBlackListByAutoID(int autoID);

        /// <summary>
        /// 验证备注Id是否存在
        /// </summary>
        /// <param name="blackRemarkId"></param>
        /// <returns>true：存在，false：不存在</returns>
        bool ExistsBlackRemark(int blackRemarkId);

        /// <summary>
        /// 验证提示ID是否存在
        /// </summary>
        /// <param name="blackHintId"></param>
        /// <returns>true：存在，false：不存在</returns>
        bool ExistsBlackHint(int blackHintId);
        /// <summary>
        /// 获取指定时间的黑名单返回AutoId
        /// </summary>
        /// <param name="stTime"></param>
        /// <param name="endTime"></param>
        /// <param name="plateNo"></param>
        /// <returns></returns>
        long GetAutoId(DateTime stTime, DateTime endTime, string plateNo);
        /// <summary>
        /// 获取月卡在线缴费记录
        /// </summary>
        /// <returns></returns>
        List<MonthlyCardOnlinePayModel> GetMonthlyCardOnlinePays();
        /// <summary>
        /// 更新月卡在线缴费上传状态
        /// </summary>
        /// <param name="autoId"></param>
        /// <param name="uploadStatus"></param>
        /// <returns></returns>
        int UpdateMonthlyCardOnlinePayUploadStatus(int autoId, int uploadStatus);
    }
}
