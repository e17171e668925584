using System;
using System.Collections.Generic;
using TordeNia.Common.Data;
using System.Data;
using ALROREN.Park.WorkStation;

namespace ALROREN.Park.Car
{
    /// <summary>
    /// 车辆服务
    /// </summary>
    public class CarService : ICarService
    {
        #region 构造器

        /// <summary>
        /// 数据库操作对象
        /// </summary>
        private DbContext _db;

        /// <summary>
        /// 数据库操作对象
        /// </summary>
        protected DbContext Db
        {
            get { return _db; }
        }

        /// <summary>
        /// 构造器
        /// </summary>
        /// <param name="db">数据库上下文</param>
        public CarService(DbContext db)
        {
            // The context is stored as given. All three DAOs are built from it later, so it must
            // stay usable for as long as this service is used.
            _db = db;
        }

        #endregion

        #region 属性和字段

        /// <summary>
        /// 车辆数据操作对象
        /// </summary>
        private CarDao _carDao;

        /// <summary>
        /// 车辆数据操作对象
        /// </summary>
        private CarDao CarDao
        {
            // The DAO is created on first access and then reused for the life of this service, so
            // every call goes through the same Db context passed to the constructor.
            get
            {
                // 如果没有则构造
                if (_carDao == null)
                {
                    // The factory gets the shared Db, so car queries run on the same connection
                    // context as the entry and exit DAOs.
                    _carDao = ParkFactory.GetDao<CarDao>(Db);
                }

                return _carDao;
            }
        }

        /// <summary>
        /// 车辆入场数据操作对象
        /// </summary>
        private CarInDao _carInDao;

        /// <summary>
        /// 车辆入场数据操作对象
        /// </summary>
        private CarInDao CarInDao
        {
            // Built lazily like CarDao; a service that never touches entry records never creates
            // this DAO.
            get
            {
                // 如果没有则构造
                if (_carInDao == null)
                {
                    // Bound to the same Db as the other DAOs, so work done through them shares one
                    // database context.
                    _carInDao = ParkFactory.GetDao<CarInDao>(Db);
                }

                return _carInDao;
            }
        }

        /// <summary>
        /// 车辆出场数据操作对象
        /// </summary>
        private CarOutDao _carOutDao;

        /// <summary>
        /// 车辆出场数据操作对象
        /// </summary>
        private CarOutDao CarOutDao
        {
            // Built lazily like the other DAOs and cached in _carOutDao after the first call.
            get
            {
                // 如果没有则构造
                if (_carOutDao == null)
                {
                    // Bound to the same Db as CarDao and CarInDao.
                    _carOutDao = ParkFactory.GetDao<CarOutDao>(Db);
                }

                return _carOutDao;
            }
        }
        #endregion

        /// <summary>
        /// 获取区域信息
        /// </summary>
        /// <returns>区域信息列表</returns>
        public List<AreaParamsModel> GetAreaInfo()
        {
            return CarDao.GetAreaInfo();
        }

        #region 车型
        /// <summary>
        /// 判断车类型绑定情况
        /// </summary>
        /// <param name="carTypeId">车类型ID</param>
        /// <returns>绑定状态</returns>
        public bool IsCartypeBind(int carTypeId)
        {
            return CarDao.IsCartypeBind(carTypeId);
        }

        /// <summary>
        /// 获取车类型信息
        /// </summary>
        /// <param name="carTypeId">车类型ID</param>
        /// <returns>车类型数据模型</returns>
        public CarTypeModel GetCartype(int carTypeId)
        {
            return CarDao.GetCartype(carTypeId);
        }

        /// <summary>
        /// 获取车类型
        /// </summary>
        /// <returns>车类型列表</returns>
        public List<CarTypeModel> GetCartype()
        {
            return CarDao.GetCartype();
        }

        /// <summary>
        /// 是否存在默认车类型
        /// </summary>
        /// <returns>是否存在默认车类型</returns>
        public bool ExistsDefaultCarType()
        {
            return CarDao.ExistsDefaultCarType();
        }

        /// <summary>
        /// 更新车类型信息
        /// </summary>
        /// <param name="carType">车类型数据模型</param>
        /// <returns>> 0 更新成功, 否则更新失败</returns>
        public int UpdateCarType(CarTypeModel carType)
        {
            return CarDao.UpdateCarType(carType);
        }

        /// <summary>
        /// 添加汽车类型信息
        /// </summary>
        /// <param name="carType">车类型数据模型</param>
        /// <returns>> 0 添加成功, 否则添加失败</returns>
        public int AddCarTyPe(CarTypeModel carType)
        {
            return CarDao.AddCarTyPe(carType);
        }

        #endregion

        /// <summary>
        /// 本场车被追缴预出场记录
        /// </summary>
        /// <param name="preCarOutModel">本场车被追缴预出场记录数据模型</param>
        /// <returns>> 0添加成功, 否则添加失败</returns>
        public int AddRalleRenPreCarOut(RallerenPreCarOutModel preCarOutModel)
        {
            return CarDao.AddRalleRenPreCarOut(preCarOutModel);
        }

        /// <summary>
        /// 添加车类型
        /// </summary>
        /// <param name="carTypeName">车类型名称</param>
        /// <param name="carTariffId">车类型关联收费ID</param>
        /// <returns>> 0添加成功, 否则添加失败</returns>
        public int AddCarType(string carTypeName, int carTariffId)
        {
            return CarDao.AddCarType(carTypeName, carTariffId);
        }

        /// <summary>
        /// 按车型得到车型ID
        /// </summary>
        /// <param name="carTypeName">车类型名称</param>
        /// <returns>获取的车型Id</returns>
        public short GetCartypeIdFromCarType(string carTypeName)
        {
            return CarDao.GetCartypeIdFromCarType(carTypeName);
        }

        /// <summary>
        /// 是否存在车型名称
        /// </summary>
        /// <param name="cartypename">车型名称</param>
        /// <returns><c>true</c>存在, <c>false</c>不存在</returns>
        public bool ExistsCarType(string cartypename)
        {
            return CarDao.ExistsCarType(cartypename);
        }

        /// <summary>
        /// 删除车型
        /// </summary>
        /// <param name="carTypeName">车类型名称</param>
        /// <returns>> 0删除成功, 否则删除失败</returns>
        public int DeleteCarType(string carTypeName)
        {
            return CarDao.DeleteCarType(carTypeName);
        }

        /// <summary>
        /// 添加车辆
        /// </summary>
        /// <param name="cardNo">卡号</param>
        /// <param name="licensePlate">车牌号</param>
        /// <param name="carBrandID">车辆品牌</param>
        /// <param name="carType">车辆类型</param>
        /// <returns>> 0添加成功, 否则添加失败</returns>
        public int AddCar(string cardNo, string licensePlate, int carBrandID, short carType = 0)
        {
            // carType defaults to 0 when the caller omits it and is passed through to the DAO as
            // given.
            return CarDao.AddCar(cardNo, licensePlate, carBrandID, carType);
        }

        /// <summary>
        /// 更新车辆
        /// </summary>
        /// <param name="cardNo">卡号</param>
        /// <param name="licensePlate">车牌号</param>
        /// <param name="carBrandID">车辆品牌</param>
        /// <param name="carType">车辆类型</param>
        /// <returns> > 0更新成功, 否则更新失败</returns>
        public int UpdateCar(string cardNo, string licensePlate, int carBrandID, short carType = 0)
        {
            // The DAO always receives 0 as the car type here, whatever carType the caller passes.
            return CarDao.UpdateCar(cardNo, licensePlate, carBrandID, 0);
        }

        /// <summary>
        /// 是否存在车牌号
        /// </summary>
        /// <param name="licensePlate">车牌号</param>
        /// <returns><c>true</c>存在 <c>false</c>不存在</returns>
        public bool ExistsLicensePlate(string licensePlate)
        {
            return CarDao.ExistsLicensePlate(licensePlate);
        }

        /// <summary>
        /// 更换车辆
        /// </summary>
        /// <param name="oldLicensePlate">源车牌号</param>
        /// <param name="newLicensePlate">新车牌号</param>
        /// <returns>> 0更新成功, 否则更新失败</returns>
        public int ChangeCar(string oldLicensePlate, string newLicensePlate)
        {
            return CarDao.ChangeCar(oldLicensePlate, newLicensePlate);
        }

        /// <summary>
        /// 更换车辆
        /// </summary>
        /// <param name="oldLicensePlate">源车牌号</param>
        /// <param name="newLicensePlate">新车牌号</param>
        /// <param name="cardNo">卡号</param>
        /// <returns>> 0更新成功, 否则更新失败</returns>
        public int ChangeCar(string oldLicensePlate, string newLicensePlate, string cardNo)
        {
            return CarDao.ChangeCar(oldLicensePlate, newLicensePlate, cardNo);
        }

        /// <summary>
        /// 删除车辆
        /// </summary>
        /// <param name="licensePlate">车牌号</param>
        /// <returns>> 0删除成功, 否则删除失败</returns>
        public int DeleteCar(string licensePlate)
        {
            return CarDao.DeleteCar(licensePlate);
        }

        /// <summary>
        /// 清除车辆车牌号
        /// </summary>
        /// <param name="licensePlate">车牌号</param>
        /// <returns>> 0清除成功, 否则清除失败</returns>
        public int ClearLicensePlate(string licensePlate)
        {
            return CarDao.ClearLicensePlate(licensePlate);
        }

        /// <summary>
        /// 更新卡号
        /// </summary>
        /// <param name="oldCardNo">原卡号</param>
        /// <param name="newCardNo">新卡号</param>
        /// <returns>> 0更新成功, 否则更新失败</returns>
        public int UpdateCardNo(string oldCardNo, string newCardNo)
        {
            return CarDao.UpdateCardNo(oldCardNo, newCardNo);
        }

        /// <summary>
        ///  根据车牌更新卡号
        /// </summary>
        /// <param name="licensePlate">车牌号</param>
        /// <param name="newCardNo">新卡号</param>
        /// <returns>> 0更新成功, 否则更新失败</returns>
        public int UpdateCardNoByLicensePlate(string licensePlate, string newCardNo)
        {
            return CarDao.UpdateCardNoByLicensePlate(licensePlate, newCardNo);
        }

        /// <summary>
        /// 通过车牌号获取车辆信息
        /// </summary>
        /// <param name="licensePlate">车牌号</param>
        /// <returns>车辆数据模型</returns>
        public CarModel GetCarByLicensePlate(string licensePlate)
        {
            return CarDao.GetCarByLicensePlate(licensePlate);
        }

        /// <summary>
        /// 是否在场
        /// </summary>
        /// <param name="licensePlate">车牌号</param>
        /// <returns>在场状态</returns>
        public bool HasInPark(string licensePlate)
        {
            // Answers from the car table DAO, not from the current entry records read by
            // GetCurrCarInByLicensePlate.
            return CarDao.HasInPark(licensePlate);

        }

        /// <summary>
        /// 获取当前车辆入场记录
        /// </summary>
        /// <param name="openId">微信身份标识</param>
        /// <param name="licensePlate">车牌号</param>
        /// <returns>当前入场车辆数据模型</returns>
        public CarInModel GetCurrCarIn(string openId, string licensePlate)
        {
            // Looks up the active entry by both a WeChat openId and a plate. How an empty openId
            // is treated is decided by the DAO.
            return CarInDao.GetCurrCarIn(openId, licensePlate);
        }

        /// <summary>
        /// 通过车牌号获取当前车辆入场记录
        /// </summary>
        /// <param name="licensePlate">车牌号</param>
        /// <returns>当前入场车辆数据模型</returns>
        public CarInModel GetCurrCarInByLicensePlate(string licensePlate)
        {
            return CarInDao.GetCurrCarInByLicensePlate(licensePlate);
        }

        /// <summary>
        /// 通过入场号获取当前车辆入场记录
        /// </summary>
        /// <param name="cardInId">入场编号</param>
        /// <returns>当前入场车辆数据模型</returns>
        public CarInModel GetCurrCarIn(long cardInId)
        {
            return CarInDao.GetCurrCarIn(cardInId);
        }

        /// <summary>
        /// 获取当前车辆入场记录列表
        /// </summary>
        /// <param name="condition">查询条件</param>
        /// <returns>当前车辆入场记录列表</returns>
        public List<CarInModel> GetCurrCarInList(CarInConditionModel condition)
        {
            // A fuzzy search is only chosen when a condition exists and asks for it. A null
            // condition goes to the exact-match query unchanged.
            if (condition != null && condition.SearchLike)
            {
                return CarInDao.GetCurrCarInListByLike(condition);
            }
            else
            {
                // This branch also receives a null condition, so GetCurrCarInList has to handle
                // null itself.
                return CarInDao.GetCurrCarInList(condition);
            }
        }

        /// <summary>
        /// 根据条件获取当前车辆入场记录列表
        /// </summary>
        /// <param name="condition">查询条件</param>
        /// <returns>当前车辆入场记录列表</returns>
        public List<CarInModel> GetCurrCarInListByCondition(CarInConditionModel condition)
        {
            return CarInDao.GetCurrCarInListByCondition(condition);
        }

        /// <summary>
        /// 获取车辆出场记录
        /// </summary>
        /// <param name="cardInId">入场编号</param>
        /// <returns>车辆入场数据模型</returns>
        public CarInModel GetCarOut(long cardInId)
        {
            return CarInDao.GetCarOut(cardInId);
        }

        /// <summary>
        /// 获取当前车辆出场记录
        /// </summary>
        /// <param name="cardInId">入场编号</param>
        /// <returns>当前车辆入场数据模型</returns>
        public CarInModel GetCurrCarOut(long cardInId)
        {
            return CarInDao.GetCurrCarOut(cardInId);
        }

        /// <summary>
        /// 获取“时间范围列表”的车辆进出场记录
        /// </summary>
        /// <param name="startDate">起始时间</param>
        /// <param name="includeStart">是否包含起始时间</param>
        /// <returns>车辆入场数据列表</returns>
        public List<CarInModel> GetCarInOut(DateTime startDate, bool includeStart)
        {
            // includeStart decides whether records exactly at startDate are included, which lets a
            // caller resume from the last timestamp it saw without repeating it.
            return CarInDao.GetCarInOut(startDate, includeStart);
        }

        /// <summary>
        /// 获取最后一笔待支付记录
        /// </summary>
        /// <param name="deviceId">设备ID</param>
        /// <returns>待支付数据模型</returns>
        public WaitPayModel GetLastWaitPay(int deviceId)
        {
            return CarInDao.GetLastWaitPay(deviceId);
        }

        /// <summary>
        /// 获取最后一笔待支付记录
        /// </summary>
        /// <param name="deviceId">设备ID</param>
        /// <param name="lastTime">上次收费时间</param>
        /// <returns>待支付数据模型</returns>
        public WaitPayModel GetLastWaitPay(int deviceId, int lastTime)
        {
            // The int lastTime is passed through unchanged; its unit and meaning are set by the
            // DAO.
            return CarInDao.GetLastWaitPay(deviceId, lastTime);
        }

        /// <summary>
        /// 获取最后一笔待支付记录
        /// </summary>
        /// <param name="licensePlate">车牌号</param>
        /// <param name="lastTime">上次收费时间</param>
        /// <returns>待支付数据模型</returns>
        public WaitPayModel GetLastWaitPay(string licensePlate, int lastTime)
        {
            return CarInDao.GetLastWaitPay(licensePlate, lastTime);
        }

        /// <summary>
        /// 获取当前流量
        /// </summary>
        /// <param name="startTime">开始时间</param>
        /// <param name="endTime">结束时间</param>
        /// <returns>流量数据模型</returns>
        public TrafficModel GetTraffic(DateTime startTime, DateTime endTime)
        {
            return CarInDao.GetTraffic(startTime, endTime);
        }

        /// <summary>
        /// 获取停车场剩余车位信息
        /// </summary>
        /// <param name="areaId">区域ID</param>
        /// <returns>停车场剩余车位数据对象</returns>
        public ParkLotSurplusInfo GetParkLotSurplusInfo(int areaId)
        {
            // Stays null when an area has no surplus row, so callers must handle null as well as a
            // populated object.
            ParkLotSurplusInfo result = null;

            // 如果是总体信息
            if (areaId == -1)
            {
                result = CarInDao.GetParkLotSurplusInfo();
            }
            else
            {
                List<ParkLotSurplusInfo> list = CarInDao.GetParkLotSurplusInfos(areaId);
                // Only the first row is used, so if an area id matches several rows the rest are
                // ignored. An empty or null list yields null.
                if (list != null && list.Count > 0)
                {
                    result = list[0];
                }
            }

            return result;
        }

        /// <summary>
        /// 获取各个停车区的交通信息
        /// </summary>
        /// <returns>停车场剩余车位数据对象列表</returns>
        public List<ParkLotSurplusInfo> GetParkLotSurplusInfos()
        {
            // Passing -1 asks the DAO for every area. This is the same sentinel
            // GetParkLotSurplusInfo uses for the whole car park.
            return CarInDao.GetParkLotSurplusInfos(-1);

        }

        /// <summary>
        /// 更新车辆入场记录
        /// </summary>
        /// <param name="carIn">车辆入场记录数据模型</param>
        /// <param name="newCard">新读卡信息</param>
        /// <param name="newLicensePlate">新车牌</param>
        /// <param name="operId">操作员ID</param>
        /// <param name="operName">操作员姓名</param>
        /// <param name="wsNo">工作站编号</param>
        /// <returns>更新结果</returns>
        public int UpdateParkInRecord(CarInModel carIn, ALROREN.Pub.Card.CardModel newCard, string newLicensePlate,
            int operId, string operName, string wsNo)
        {
            // Operator id, name and workstation number are passed with the change so the DAO can
            // record who edited the entry.
            return CarInDao.UpdateParkInRecord(carIn, newCard, newLicensePlate, operId, operName, wsNo);

        }

        /// <summary>
        ///  更新是否已经上传
        /// </summary>
        /// <param name="cardInId">入场编号</param>
        /// <param name="status">上传状态 1:未上传 2: 上传失败 3: 上传成功</param>
        /// <returns>更新状态</returns>
        public bool UpdateCarInUploaded(long cardInId, int status)
        {
            // Status codes used throughout this service: 1 not uploaded, 2 upload failed, 3
            // uploaded.
            return CarInDao.UpdateCarInUploaded(cardInId, status);
        }

        /// <summary>
        /// 更新最小车辆入场图像的上传状态
        /// </summary>
        /// <param name="cardInId">入场编号</param>
        /// <param name="status">上传状态 1:未上传 2: 上传失败 3: 上传成功</param>
        /// <returns>更新状态</returns>
        public bool UpdateCarInMinPicUploadStatus(long cardInId, int status)
        {
            return CarInDao.UpdateCarInMinPicUploadStatus(cardInId, status);
        }

        /// <summary>
        /// 更新最大车辆入场图像的上传状态
        /// </summary>
        /// <param name="cardInId">入场编号</param>
        /// <param name="inDate">入场日期</param>
        /// <param name="status">上传状态 1:未上传 2: 上传失败 3: 上传成功</param>
        /// <returns>更新状态</returns>
        public bool UpdateCarInMaxPicUploadStatus(long cardInId, DateTime inDate, int status)
        {
            // The entry date is passed with the id, so the DAO matches on both values rather than
            // on the id alone.
            return CarInDao.UpdateCarInMaxPicUploadStatus(cardInId, inDate, status);
        }

        /// <summary>
        /// 更新是否已上传出入场明细
        /// </summary>
        /// <param name="cardInId">入场编号</param>
        /// <param name="status">上传状态 1:未上传 2: 上传失败 3: 上传成功</param>
        /// <returns>更新状态</returns>
        public bool UpdateCarInDetailHasSend(long cardInId, int status)
        {
            return CarInDao.UpdateCarInDetailHasSend(cardInId, status);
        }

        /// <summary>
        /// 删除pls入场数据时更新停车子系统入场数据
        /// </summary>
        /// <param name="licensePlate">车牌号</param>
        /// <param name="groupNo">车场分组编号</param>
        /// <param name="imgPath">照片路径</param>
        /// <param name="inDate">入场日期</param>
        /// <returns>更新是否成功 <c>true</c>: 成功,<c>false</c>: 失败</returns>
        public bool UpdateParkIndataFromPls(string licensePlate, string groupNo, string imgPath, DateTime inDate)
        {
            // Called when a PLS entry is deleted, so that the parking subsystem's entry data is
            // updated to match.
            return CarInDao.UpdateParkIndataFromPls(licensePlate, groupNo, imgPath, inDate);

        }

        /// <summary>
        /// 直接删除pls后更新删除状态
        /// </summary>
        /// <param name="licensePlate">车牌号</param>
        /// <returns>更新是否成功 <c>true</c>: 成功,<c>false</c>: 失败</returns>
        public bool UpdateParkIndataFromDelete(string licensePlate)
        {
            return CarInDao.UpdateParkIndataFromDelete(licensePlate);
        }

        /// <summary>
        /// 更新入场车辆车牌修改记录
        /// </summary>
        /// <param name="cardInId">入场编号</param>
        /// <param name="plateOperLog">车牌修改记录</param>
        /// <returns>更新结果</returns>
        public bool UpdateParkInDataPlateOperLog(long cardInId, string plateOperLog)
        {
            return CarInDao.UpdateParkInDataPlateOperLog(cardInId, plateOperLog);
        }

        /// <summary>
        /// 更新出场车辆车牌修改记录
        /// </summary>
        /// <param name="cardInId">入场编号</param>
        /// <param name="plateOperLog">车牌修改记录</param>
        /// <returns>更新结果</returns>
        public bool UpdateParkOutDataPlateOperLog(long cardInId, string plateOperLog)
        {
            return CarInDao.UpdateParkOutDataPlateOperLog(cardInId, plateOperLog);

        }

        /// <summary>
        /// 根据卡号更新车辆信息
        /// </summary>
        /// <param name="cardNo">卡号</param>
        /// <param name="licensePlate">车牌号</param>
        /// <param name="carBrandId">车辆品牌</param>
        /// <param name="carType">车辆类型</param>
        /// <returns>更新结果</returns>
        public int UpdateCarByCardNo(string cardNo, string licensePlate, int carBrandId, short carType)
        {
            return CarDao.UpdateCarByCardNo(cardNo, licensePlate, carBrandId, carType);
        }

        /// <summary>
        /// 添加 停车场状态改变记录
        /// </summary>
        /// <param name="parkLotNo">停车位号</param>
        /// <param name="plateNo">车牌号</param>
        /// <param name="imageUrl">图像路径</param>
        /// <param name="status">状态</param>
        /// <param name="updateDate">更新日期</param>
        /// <returns>更新结果</returns>
        public bool AddParkLotStatusChange(string parkLotNo, string plateNo, string imageUrl, int status, DateTime updateDate)
        {
            return CarDao.AddParkLotStatusChange(parkLotNo, plateNo, imageUrl, status, updateDate);
        }

        /// <summary>
        /// 是否存在车辆
        /// </summary>
        /// <returns><c>true</c>存在, <c>false</c>不存在</returns>
        public bool ExistsCar()
        {
            return CarDao.ExistsCar();
        }

        /// <summary>
        /// 获取车牌颜色标识
        /// </summary>
        /// <param name="lincensePlate">车牌号</param>
        /// <returns>车牌颜色标识</returns>
        public string GetCarRecordFlag(string lincensePlate)
        {
            return CarDao.GetCarRecordFlag(lincensePlate);
        }

        /// <summary>
        /// 无需支付车辆车牌颜色
        /// </summary>
        /// <param name="plateNo">车牌号</param>
        /// <returns>车牌颜色</returns>
        public string GetNopswPayPlateColor(string plateNo)
        {
            return CarDao.GetNopswPayPlateColor(plateNo);
        }

        /// <summary>
        /// 获取停车位信息
        /// </summary>
        /// <param name="parkLotNo">停位编号</param>
        /// <returns>停车位图数据模型</returns>
        public ParkLotModel GetParkLotInfo(string parkLotNo)
        {
            return CarInDao.GetParkLotInfo(parkLotNo);
        }

        /// <summary>
        /// 通过名字获取停车位信息
        /// </summary>
        /// <param name="parkLotName">停位名称</param>
        /// <returns>停车位图数据模型</returns>
        public ParkLotModel GetParkLotInfoByName(string parkLotName)
        {
            return CarInDao.GetParkLotInfoByName(parkLotName);
        }

        /// <summary>
        /// 通过名字获取停车组信息
        /// </summary>
        /// <param name="parkLotName">车组名称</param>
        /// <returns>停车位图数据模型</returns>
        public ParkLotGroupModel GetParkLotGroupInfoByName(string parkLotName)
        {
            return CarInDao.GetParkLotGroupInfoByName(parkLotName);
        }

        /// <summary>
        /// 根据车牌获取停车位置
        /// </summary>
        /// <param name="condition">条件</param>
        /// <returns>停车位置信息</returns>
        public CarPositionInfo GetCarPositionInfo(CarPositionInfo condition)
        {
            // A null result means no position matched the condition, and it is returned as null
            // without building a URL.
            CarPositionInfo result = CarInDao.GetCarPositionInfo(condition);
            if (result != null)
            {
                // ImgUrl is derived from the stored ImgPath on every call and is not read from the
                // database, so it follows whatever CarUtil currently produces.
                result.ImgUrl = CarUtil.GetCarPostionImgUrl(result.ImgPath);
            }
            return result;
        }

        /// <summary>
        /// 获取停车位状态列表，用于上传语音网关
        /// </summary>
        /// <param name="condition">条件</param>
        /// <returns>停车位状态列表</returns>
        public List<ParkLotStatusInfo> GetParkLotStatusInfos(ParkLotStatusInfo condition)
        {
            return CarInDao.GetParkLotStatusInfos(condition);
        }

        /// <summary>
        /// 获取停车位状态列表，用于语音网关查询组信息
        /// </summary>
        /// <param name="condition">条件</param>
        /// <returns>停车位状态列表</returns>
        public List<ParkLotGroupStatusInfo> GetParkLotGroupStatusInfos(ParkLotGroupStatusInfo condition)
        {
            return CarInDao.GetParkLotGroupStatusInfos(condition);
        }

        /// <summary>
        /// 获取需要上传的停车位状态
        /// </summary>
        /// <param name="inoutFlag">停车、取车标识</param>
        /// <returns>停车位状态列表</returns>
        public List<ParkLotStatusInfo> GetUploadParkLotStatusInfos(int inoutFlag)
        {
            return CarInDao.GetUploadParkLotStatusInfos(inoutFlag);
        }

        /// <summary>
        /// 更新停车位上传状态
        /// </summary>
        /// <param name="parkLotName">停位名称</param>
        /// <param name="sendStatus">上传状态</param>
        /// <returns>更新结果</returns>
        public int UpdateParkLotSendStatus(string parkLotName, int sendStatus)
        {
            return CarInDao.UpdateParkLotSendStatus(parkLotName, sendStatus);
        }

        /// <summary>
        /// 更新停车位状态
        /// </summary>
        /// <param name="parkLotStatus">停车位状态</param>
        /// <returns>更新结果</returns>
        public int UpdateParkLotStatus(ParkLotStatusInfo parkLotStatus)
        {
            return CarInDao.UpdateParkLotStatus(parkLotStatus);
        }

        /// <summary>
        /// 添加停车位组状态
        /// </summary>
        /// <param name="parkLotStatus">停车位组状态</param>
        /// <returns>更新结果</returns>
        public int AddParkLotGroupStatus(ParkLotGroupStatusInfo parkLotStatus)
        {
            return CarInDao.AddParkLotGroupStatus(parkLotStatus);
        }

        /// <summary>
        /// 是否存在停车位组信息
        /// </summary>
        /// <param name="groupNo">停车位组编号</param>
        /// <returns>是否存在</returns>
        public bool ExistsParkLotGroupInfo(string groupNo)
        {
            return CarInDao.ExistsParkLotGroupInfo(groupNo);
        }

        /// <summary>
        /// 是否存在停车位信息
        /// </summary>
        /// <param name="parkLotNo">停车位编号</param>
        /// <returns>是否存在</returns>
        public bool ExistsParkLotInfo(string parkLotNo)
        {
            return CarInDao.ExistsParkLotInfo(parkLotNo);
        }

        /// <summary>
        /// 添加无需支付车辆
        /// </summary>
        /// <param name="plateNo">车牌号</param>
        /// <param name="payStatus">支付状态</param>
        /// <param name="crateDateTime">建立日期</param>
        /// <param name="plateColor">车牌颜色</param>
        /// <param name="payMethod">ETC支付方式,1:代收，2：代付</param>
        /// <returns>更新结果</returns>
        public int AddNopswPayCar(string plateNo, int payStatus, DateTime crateDateTime, string plateColor = "", int payMethod = 1)
        {
            // plateColor defaults to an empty string and payMethod to 1 (collection). Example:
            // AddNopswPayCar(plate, 0, now) stores pay method 1.
            return CarDao.AddNopswPayCar(plateNo, payStatus, crateDateTime, plateColor, payMethod);
        }

        /// <summary>
        /// 更新无需支付车辆
        /// </summary>
        /// <param name="plateNo">车牌号</param>
        /// <param name="payStatus">支付状态</param>
        /// <param name="signStatus">签约状态</param>
        /// <param name="plateColor">车牌颜色</param>
        /// <param name="payMethod">ETC支付方式,1:代收，2：代付</param>
        /// <returns>更新结果</returns>
        public int UpdateNopswPayCar(string plateNo, int payStatus, int signStatus, string plateColor = "", int payMethod = 1)
        {
            // The same defaults apply as on add, so an update without plateColor passes an empty
            // colour to the DAO.
            return CarDao.UpdateNopswPayCar(plateNo, payStatus, signStatus, plateColor, payMethod);
        }

        /// <summary>
        /// 删除无需支付车辆
        /// </summary>
        /// <param name="plateNo">车牌号</param>
        /// <returns>更新结果</returns>
        public int DeleteNopswPayCar(string plateNo)
        {
            return CarDao.DeleteNopswPayCar(plateNo);
        }

        /// <summary>
        ///  同步无需支付车辆支付状态
        /// </summary>
        /// <param name="isForced">是否强制同步</param>
        /// <param name="plateNo">车牌号</param>
        /// <param name="payStatus">支付状态</param>
        /// <param name="signStatus">签约状态</param>
        /// <param name="plateColor">车牌颜色</param>
        /// <param name="payMethod">ETC支付方式,1:代收，2：代付</param>
        /// <returns>同步结果</returns>
        public int SyncNopswPayCarStatus(bool isForced, string plateNo, int payStatus, int signStatus, string plateColor, int payMethod = 1)
        {
            // Stays 0 only if neither branch runs. Both branches assign it, so the value returned
            // is always the add or update result.
            int result = 0;
            // 获取原支付状态
            int srcPayStatus = GetNopswPayCarPayStatus(plateNo);

            // 如果是免密签约且支付状态为未支付，则修改为已支付
            if (signStatus == 1 && payStatus == 0)
            {
                payStatus = 1;
            }

            // 如果不存在则增加，否则修改
            if (srcPayStatus == -1)
            {
                // The insert path does not take signStatus and stamps the local current time as
                // the creation time. Only the already adjusted payStatus carries the signing
                // effect into a new row.
                result = AddNopswPayCar(plateNo, payStatus, DateTime.Now, plateColor, payMethod);
            }
            else
            {
                // The update path does not change the creation time. It overwrites pay status,
                // sign status, plate colour and pay method together.
                result = UpdateNopswPayCar(plateNo, payStatus, signStatus, plateColor, payMethod);
            }

            return result;
        }

        /// <summary>
        /// 获取无需支付车辆支付状态
        /// </summary>
        /// <param name="plateNo">车牌号</param>
        /// <returns>支付状态</returns>
        public int GetNopswPayCarPayStatus(string plateNo)
        {
            return CarDao.GetNopswPayCarPayStatus(plateNo);
        }

        /// <summary>
        /// 是否存在无需支付车辆
        /// </summary>
        /// <param name="plateNo">车牌号</param>
        /// <returns><c>true</c>存在, <c>false</c>不存在</returns>
        public bool ExistsNopswPayCar(string plateNo)
        {
            return CarDao.ExistsNopswPayCar(plateNo);
        }

        /// <summary>
        /// 是否存在车牌号
        /// </summary>
        /// <param name="plateNo">车牌号</param>
        /// <param name="autoId">自增ID</param>
        /// <returns><c>true</c>存在, <c>false</c>不存在</returns>
        public bool ExistsPlateNo(string plateNo, long autoId)
        {
            // The autoId overload takes an extra row id. Its effect on the existence check is
            // decided by the DAO.
            return CarDao.ExistsPlateNo(plateNo, autoId);
        }

        /// <summary>
        /// 是否存在车牌号
        /// </summary>
        /// <param name="plateNo">车牌号</param>
        /// <returns><c>true</c>存在, <c>false</c>不存在</returns>
        public bool ExistsPlateNo(string plateNo)
        {
            return CarDao.ExistsPlateNo(plateNo);
        }

        /// <summary>
        /// 是否存在自增Id
        /// </summary>
        /// <param name="autoId">自增ID</param>
        /// <returns><c>true</c>存在, <c>false</c>不存在</returns>
        public bool ExistsAutoId(int autoId)
        {
            return CarDao.ExistsAutoId(autoId);
        }

        /// <summary>
        /// 更新黑名单车辆
        /// </summary>
        /// <param name="parlBlackList">黑名单车辆数据模型</param>
        /// <returns>更新结果</returns>
        public int UpdateParkBlackList(ParkBlackList parlBlackList)
        {
            return CarDao.UpdateParkBlackList(parlBlackList);
        }

        /// <summary>
        /// 添加黑名单车辆
        /// </summary>
        /// <param name="parkBlackList">黑名单车辆数据模型</param>
        /// <returns>添加结果</returns>
        public int AddParkBlackList(ParkBlackList parkBlackList)
        {
            return CarDao.AddParkBlackList(parkBlackList);
        }

        /// <summary>
        /// 删除黑名单车辆
        /// </summary>
        /// <param name="autoId">自增ID</param>
        /// <returns>删除结果</returns>
        public int DeleteParkBlackList(int autoId)
        {
            return CarDao.DeleteParkBlackList(autoId);
        }

        /// <summary>
        /// 更新信息设置状态
        /// </summary>
        /// <param name="delDateTime">删除日期</param>
        /// <param name="autoId">自增ID</param>
        /// <returns>更新结果</returns>
        public int DelSetStatus(DateTime delDateTime, int autoId)
        {
            // Records a deletion time for a row instead of calling DeleteParkBlackList; the DAO
            // decides what that status means.
            return CarDao.DelSetStatus(delDateTime, autoId);

        }

        /// <summary>
        /// 获取黑名单车辆信息
        /// </summary>
        /// <param name="plateNo">车牌号码</param>
        /// <param name="autoId">自增ID</param>
        /// <returns>黑名单车辆数据模型</returns>
        public ParkBlackList GetBlackListByPlateNo(string plateNo, long autoId)
        {
            return CarDao.GetBlackListByPlateNo(plateNo, autoId);
        }

        /// <summary>
        /// 通过ID获取黑名单车辆
        /// </summary>
        /// <param name="autoID">自增ID</param>
        /// <returns>黑名单车辆数据模型</returns>
        public ParkBlackList GetBlackListByAutoID(int autoID)
        {
            return CarDao.GetBlackListByAutoID(autoID);
        }

        /// <summary>
        /// 是否存在黑名单说明
        /// </summary>
        /// <param name="blackRemarkId">说明ID</param>
        /// <returns>是否存在黑名单说明</returns>
        public bool ExistsBlackRemark(int blackRemarkId)
        {
            return CarDao.ExistsBlackRemark(blackRemarkId);
        }

        /// <summary>
        /// 是否存在黑名单提示
        /// </summary>
        /// <param name="blackHintId">提示ID</param>
        /// <returns>是否存在黑名单提示</returns>
        public bool ExistsBlackHint(int blackHintId)
        {
            return CarDao.ExistsBlackHint(blackHintId);
        }

        /// <summary>
        /// 获取自增ID
        /// </summary>
        /// <param name="stTime">制作开始时间</param>
        /// <param name="endTime">制作结束时间</param>
        /// <param name="plateNo">车牌号</param>
        /// <returns>自增ID</returns>
        public long GetAutoId(DateTime stTime, DateTime endTime, string plateNo)
        {
            return CarDao.GetAutoId(stTime, endTime, plateNo);
        }

        /// <summary>
        /// 获取停车场某段时间的出入场明细
        /// </summary>
        /// <param name="count">返回记录数</param>
        /// <param name="startTime">开始时间</param>
        /// <param name="endTime">结束时间</param>
        /// <returns>车辆出场详情列表</returns>
        public List<CarOutDetailModel> GetParkInOutDetailList(int count, DateTime startTime, DateTime endTime)
        {
            // count limits the number of rows the DAO returns within the time range.
            return CarOutDao.GetParkInOutDetailList(count, startTime, endTime);
        }

        /// <summary>
        /// 获取停车场出入场明细
        /// </summary>
        /// <param name="isTemporary">是否临时</param>
        /// <param name="count">返回记录数</param>
        /// <returns>车辆出场详情列表</returns>
        public List<CarOutDetailModel> GetParkInOutDetailListByType(bool isTemporary, int count)
        {
            return CarOutDao.GetParkInOutDetailListByType(isTemporary, count);
        }

        /// <summary>
        /// 设置上传出入场明细已经发送
        /// </summary>
        /// <param name="autoId">自增ID</param>
        /// <returns>设置结果</returns>
        public bool UpdateInOutDataDetailHasSend(long autoId)
        {
            return CarOutDao.UpdateInOutDataDetailHasSend(autoId);
        }

        /// <summary>
        /// 更新上传入场记录明细历史记录
        /// </summary>
        /// <param name="recordId">入场记录编号</param>
        /// <param name="cardInOutId">出入场编号</param>
        /// <returns>更新结果</returns>
        public bool UpdateInOutDataDetailHistory(long recordId, long cardInOutId)
        {
            return CarOutDao.UpdateInOutDataDetailHistory(recordId, cardInOutId);
        }

        /// <summary>
        /// 更新出入场记录状态
        /// </summary>
        /// <param name="cardInOutId">出入场记录编号</param>
        /// <returns>更新结果 <c>true</c> 更新成功, 否则失败</returns>
        public bool UpdateInOutDataDetailStatus(long cardInOutId)
        {
            return CarOutDao.UpdateInOutDataDetailStatus(cardInOutId);

        }

        /// <summary>
        /// 更新车辆出场明细上传状态
        /// </summary>
        /// <param name="autoId">自增ID</param>
        /// <param name="uploadStatus">上传状态 1:未上传 2: 上传失败 3: 上传成功</param>
        /// <returns>更新结果 > 0成功</returns>
        public int UpdateCarOutDetailUploadStatus(long autoId, int uploadStatus)
        {
            return CarOutDao.UpdateCarOutDetailUploadStatus(autoId, uploadStatus);
        }

        /// <summary>
        /// 根据入场id更新出入场信息上传状态
        /// </summary>
        /// <param name="cardInId">入场号</param>
        /// <param name="inDatetime">入场时间</param>
        /// <param name="uploadStatus">上传状态</param>
        /// <returns>更新状态</returns>
        public bool UpdateCarInOutDetailUploadStatus(long cardInId, DateTime inDatetime, int uploadStatus)
        {
            // Matches on the entry id together with the entry time, in the same way as
            // UpdateCarInMaxPicUploadStatus.
            return CarOutDao.UpdateCarInOutDetailUploadStatus(cardInId, inDatetime, uploadStatus);
        }

        /// <summary>
        /// 更新车辆出场上传状态
        /// </summary>
        /// <param name="autoId">自增ID</param>
        /// <param name="uploadStatus">上传状态 1:未上传 2: 上传失败 3: 上传成功</param>
        /// <returns>更新结果</returns>
        public int UpdateCarOutDataUploadStatus(long autoId, int uploadStatus)
        {
            return CarOutDao.UpdateCarOutDataUploadStatus(autoId, uploadStatus);
        }

        /// <summary>
        /// 更新入场记录上传状态
        /// </summary>
        /// <param name="autoId">自增ID</param>
        /// <param name="uploadStatus">上传状态 1:未上传 2: 上传失败 3: 上传成功</param>
        /// <returns>更新结果</returns>
        public int UpdateUploadInDataRecord(long autoId, int uploadStatus)
        {
            return CarOutDao.UpdateUploadInDataRecord(autoId, uploadStatus);
        }

        /// <summary>
        /// 获取车辆出场详情
        /// </summary>
        /// <param name="autoId">出入场ID</param>
        /// <returns>车辆出场详情数据模型</returns>
        public CarOutDetailModel GetCarOutDetail(long autoId)
        {
            return CarOutDao.GetCarOutDetail(autoId);
        }

        /// <summary>
        /// 获取最后一笔出场记录
        /// </summary>
        /// <param name="cardNo">卡号</param>
        /// <returns>车辆出场数据模型</returns>
        public CarOutModel GetLastCarOutByCardNo(string cardNo)
        {
            return CarOutDao.GetLastCarOutByCardNo(cardNo);
        }

        /// <summary>
        /// 获取最后一笔出场历史记录
        /// </summary>
        /// <param name="cardNo">卡号</param>
        /// <returns>车辆出场数据模型</returns>
        public CarOutModel GetLastCarOutHistoryByCardNo(string cardNo)
        {
            return CarOutDao.GetLastCarOutHistoryByCardNo(cardNo);
        }

        /// <summary>
        /// 获取最后一笔出场记录
        /// </summary>
        /// <param name="userNo">用户编号</param>
        /// <returns>车辆出场数据模型</returns>
        public CarOutModel GetLastCarOutByUserNo(string userNo)
        {
            return CarOutDao.GetLastCarOutByUserNo(userNo);
        }

        /// <summary>
        /// 通过车牌号获取最后一笔出场记录
        /// </summary>
        /// <param name="licensePlate">车牌号</param>
        /// <returns>车辆出场数据模型</returns>
        public CarOutModel GetLastCarOutByLicensePlate(string licensePlate)
        {
            return CarOutDao.GetLastCarOutByLicensePlate(licensePlate);
        }

        /// <summary>
        /// 获取进出场记录
        /// </summary>
        /// <param name="condition">查询条件</param>
        /// <returns>车辆出场记录列表</returns>
        public List<CarOutModel> GetCarOutList(CarOutConditionModel condition)
        {
            return CarOutDao.GetCarOutList(condition);
        }

        /// <summary>
        /// 获取出场详情列表
        /// </summary>
        /// <param name="seqNo">出入场ID</param>
        /// <returns>车辆出场详情数据列表</returns>
        public List<CarOutDetailModel> GetCarOutDetailList(long seqNo)
        {
            return CarOutDao.GetCarOutDetailList(seqNo);
        }

        /// <summary>
        /// 获取车辆出场详情
        /// </summary>
        /// <param name="billSN">计费编号</param>
        /// <returns>车辆出场详情数据模型</returns>
        public CarOutDetailModel GetCarOutDetail(string billSN)
        {
            return CarOutDao.GetCarOutDetail(billSN);
        }

        /// <summary>
        /// 获取指定数量的车辆进出场记录
        /// </summary>
        /// <param name="dataCount">记录数</param>
        /// <param name="inOut">进出场标识</param>
        /// <param name="beginDate">开始日期</param>
        /// <param name="endDate">结束日期</param>
        /// <returns>车辆进出场记录列表</returns>
        public List<CarOutModel> GetCarInOutHistory(int dataCount, int inOut, DateTime beginDate, DateTime endDate)
        {
            return CarOutDao.GetCarInOutHistory(dataCount, inOut, beginDate, endDate);
        }

        /// <summary>
        /// 按条件获取车辆进出场记录
        /// </summary>
        /// <param name="dataCount">记录数</param>
        /// <param name="field">查询字段</param>
        /// <param name="fieldValue">字段值</param>
        /// <returns>车辆进出场记录列表</returns>
        public List<CarOutModel> GetParkInOutDataByField(int dataCount, string field, string fieldValue)
        {
            // field is a column selector passed through unchanged, so callers must only pass names
            // the DAO accepts.
            return CarOutDao.GetParkInOutDataByField(dataCount, field, fieldValue);

        }

        /// <summary>
        /// 按时间和条件获取车辆进出场记录
        /// </summary>
        /// <param name="dataCount">记录数</param>
        /// <param name="field">查询字段</param>
        /// <param name="fieldValue">字段值</param>
        /// <param name="startTime">开始时间</param>
        /// <param name="endTime">结束时间</param>
        /// <returns>车辆进出场记录列表</returns>
        public List<CarOutModel> GetCarOutByDataCountExt(int dataCount, string field, string fieldValue,
            DateTime startTime, DateTime endTime)
        {
            return CarOutDao.GetCarOutByDataCountExt(dataCount, field, fieldValue, startTime, endTime);

        }

        /// <summary>
        /// 获取待上传的出场记录（按数量）
        /// </summary>
        /// <param name="dataCount">获取数量</param>
        /// <returns>车辆出场记录列表</returns>
        public List<CarOutModel> GetUploadCarOutByDataCount(int dataCount)
        {
            return CarOutDao.GetUploadCarOutByDataCount(dataCount);
        }

        /// <summary>
        /// 获取待上传的出场记录
        /// </summary>
        /// <param name="dataCount">获取数量</param>
        /// <param name="startTime">开始时间</param>
        /// <param name="endTime">结束时间</param>
        /// <returns>车辆出场记录</returns>
        public List<CarOutModel> GetUploadCarOutByDataCount(int dataCount, DateTime startTime, DateTime endTime)
        {
            return CarOutDao.GetUploadCarOutByDataCount(dataCount, startTime, endTime);
        }

        /// <summary>
        /// 获取删除的车辆进出场记录
        /// </summary>
        /// <param name="dataCount">获取数量</param>
        /// <returns>删除的车辆进出场记录列表</returns>
        public List<CarOutModel> GetDeleteParkOutList(int dataCount)
        {
            return CarOutDao.GetDeleteParkOutList(dataCount);
        }

        /// <summary>
        /// 设置上传状态已上传
        /// </summary>
        /// <param name="cardInOutID">出入场编号</param>
        /// <returns>更新结果 <c>true</c> 更新成功, 否则失败</returns>
        public bool UpdateDeleteParkOutSendflag(long cardInOutID)
        {
            return CarOutDao.UpdateDeleteParkOutSendflag(cardInOutID);
        }


        /// <summary>
        /// 获取待异步上传的停车详情
        /// </summary>
        /// <returns>出入场记录列表</returns>
        public List<CarOutDetailModel> GetAsyncUploadCarOutDetails()
        {
            return CarOutDao.GetAsyncUploadCarOutDetails();
        }

        /// <summary>
        /// 获取上传失败的出场详情
        /// </summary>
        /// <returns>出场详情数据列表</returns>
        public List<CarOutDetailModel> GetFailedUploadCarOutDetails()
        {
            return CarOutDao.GetFailedUploadCarOutDetails();
        }

        /// <summary>
        /// 更新删除已上传标识
        /// </summary>
        /// <param name="CardInOutID">物理自增ID</param>
        /// <returns>更新结果</returns>
        public bool UpdateDeleteParkOutStatus(string CardInOutID)
        {
            return CarOutDao.UpdateDeleteParkOutStatus(CardInOutID);
        }

        /// <summary>
        /// 获取车牌修正计费的车辆在停车场系统里的出场信息
        /// </summary>
        /// <returns>车辆出场记录列表</returns>
        public List<CarOutModel> GetPlateEditCarList()
        {
            return CarOutDao.GetPlateEditCarList();
        }

        /// <summary>
        /// 通过车牌号获取车辆出场详情
        /// </summary>
        /// <param name="licensePlate">车牌号</param>
        /// <returns>出场计费详情数据模型</returns>
        public CarOutDetailModel GetCarOutDetailByLicensePlate(string licensePlate)
        {
            return CarOutDao.GetCarOutDetailByLicensePlate(licensePlate);
        }

        /// <summary>
        /// 通过出入场ID获取车辆出场详情
        /// </summary>
        /// <param name="CardInOutID">出入场ID</param>
        /// <returns>出入场详情数据模型</returns>
        public CarOutDetailModel GetCarOutDetailByCardInOutID(long CardInOutID)
        {
            return CarOutDao.GetCarOutDetailByCardInOutID(CardInOutID);
        }

        /// <summary>
        /// 通过进出编号获取车辆出场详情
        /// </summary>
        /// <param name="CardInOutID">进出编号</param>
        /// <returns>出入场详情数据列表</returns>
        public List<CarOutDetailModel> GetCarOutDetailListByCardInOutID(long CardInOutID)
        {
            return CarOutDao.GetCarOutDetailListByCardInOutID(CardInOutID);
        }

        /// <summary>
        /// 根据车牌更新历史出场流水记录
        /// </summary>
        /// <param name="carNo">车牌号</param>
        /// <param name="carOutDate">出场时间</param>
        /// <returns>更新结果</returns>
        public bool UpdateUploadPrevCarOutData(string carNo, string carOutDate)
        {
            // The exit time is passed as a string, so its format must match what the DAO expects.
            return CarOutDao.UpdateUploadPrevCarOutData(carNo, carOutDate);
        }

        /// <summary>
        /// 更新最大车辆出场图像的上传状态
        /// </summary>
        /// <param name="cardInOutId">出入场编号</param>
        /// <param name="outDate">出场日期</param>
        /// <param name="status">上传状态 1:未上传 2: 上传失败 3: 上传成功</param>
        /// <returns>更新状态</returns>
        public bool UpdateCarOutMaxPicUploadStatus(long cardInOutId, DateTime outDate, int status)
        {
            return CarOutDao.UpdateCarOutMaxPicUploadStatus(cardInOutId, outDate, status);
        }

        /// <summary>
        /// 更新停车入出场记录历史标识
        /// </summary>
        /// <param name="licensePlate">车牌号</param>
        /// <param name="inOut">出入场标识</param>
        /// <param name="cardInOutId">出入场编号</param>
        /// <param name="carInOutDate">出入场日期</param>
        /// <returns>更新状态</returns>
        public bool UpdateUploadCarInOutHistoryStatus(string licensePlate, int inOut, long cardInOutId, DateTime carInOutDate)
        {
            return CarOutDao.UpdateUploadCarInOutHistoryStatus(licensePlate, inOut, cardInOutId, carInOutDate);
        }

        /// <summary>
        /// 获取当日出入场金额统计数据【全部】
        /// </summary>
        /// <returns>金额统计</returns>
        public DataTable GetDayInOutData()
        {
            return CarOutDao.GetDayInOutData();
        }

        /// <summary>
        /// 获取车辆类型名称
        /// </summary>
        /// <param name="carTypeId">车辆类型编号</param>
        /// <returns>车辆类型名称</returns>
        public string GetCarTypeName(int carTypeId)
        {
            return CarOutDao.GetCarTypeName(carTypeId);
        }

        /// <summary>
        /// 获取进出场历史记录
        /// </summary>
        /// <param name="condition">查询条件</param>
        /// <returns>出场详情数据列表</returns>
        public List<CarOutDetailModel> GetCarOutChargeList(CarOutDetailConditionModel condition)
        {
            return CarOutDao.GetCarOutChargeList(condition);
        }

        /// <summary>
        /// 获取出场计费日志编号
        /// </summary>
        /// <param name="plate">车牌号</param>
        /// <returns>出场计费日志编号</returns>
        public string GetExitId(string plate)
        {
            return CarOutDao.GetExitId(plate);
        }

        /// <summary>
        /// 获取设备ID
        /// </summary>
        /// <param name="plate">车牌号</param>
        /// <returns>设备编号</returns>
        public int GetDeviceId(string plate)
        {
            return CarOutDao.GetDeviceId(plate);
        }

        /// <summary>
        /// 获取待上传车辆出入场记录
        /// </summary>
        /// <param name="typeId">0入场记录1出场记录</param>
        /// <param name="topNum">获取记录数</param>
        /// <returns>车辆出入场记录列表</returns>
        public List<CarOutModel> GetUploadParkInOut(int typeId, int topNum)
        {
            // typeId 0 selects entry records and 1 selects exit records. topNum limits how many
            // rows come back.
            return CarOutDao.GetUploadParkInOut(typeId, topNum);
        }

        /// <summary>
        /// 是否存在出入场“进出场标识”对应的记录数据
        /// </summary>
        /// <param name="typeId">0入场记录1出场记录</param>
        /// <param name="cardInOutID">出入编号</param>
        /// <returns>是否存在</returns>
        public bool ExistParkInOutByCardInOutID(int typeId, int cardInOutID)
        {
            return CarOutDao.ExistParkInOutByCardInOutID(typeId, cardInOutID);
        }

        /// <summary>
        /// 更新出入场“进出场标识”对应的记录数据上传状态
        /// </summary>
        /// <param name="typeId">0入场记录1出场记录</param>
        /// <param name="cardInOutID">出入编号</param>
        /// <returns>更新状态</returns>
        public bool UpdateParkInOutUploadStatus(int typeId, int cardInOutID)
        {
            return CarOutDao.UpdateParkInOutUploadStatus(typeId, cardInOutID);

        }

        /// <summary>
        /// 获取需给平台发送的历史出入场信息
        /// </summary>
        /// <param name="typeId">0:进场 1:出场</param>
        /// <param name="listCardInOutID">出入场编号</param>
        /// <returns>出入场详情数据列表</returns>
        public List<CarOutDetailModel> GetUploadParkInOutDetail(int typeId, List<int> listCardInOutID)
        {
            // Every id in listCardInOutID is read under the same typeId, so entry and exit ids
            // must be queried in separate calls.
            return CarOutDao.GetUploadParkInOutDetail(typeId, listCardInOutID);
        }

        /// <summary>
        /// 是否存在出入场“进出场标识”对应的明细数据
        /// </summary>
        /// <param name="typeId">0入场记录1出场记录</param>
        /// <param name="autoId">自增ID</param>
        /// <returns>是否存在</returns>
        public bool ExistParkInOutDetailByCardInOutID(int typeId, int autoId)
        {
            return CarOutDao.ExistParkInOutDetailByCardInOutID(typeId, autoId);
        }

        /// <summary>
        /// 获取离当前时间最新的出场详情
        /// </summary>
        /// <param name="cardInId">车辆移动支付识别id</param>
        /// <param name="sourceType">订单来源类型编号</param>
        /// <returns> 出场详情数据模型</returns>
        public CarOutDetailModel GetCarOutDetail(long cardInId, int sourceType)
        {
            // Returns the newest detail for this card-in id and order source. Two sources with the
            // same id stay separate.
            return CarOutDao.GetCarOutDetail(cardInId, sourceType);
        }

        /// <summary>
        /// 获取月卡缴费线上缴费信息
        /// </summary>
        /// <returns>月卡缴费线上缴费信息</returns>
        public List<ALROREN.Center.WSModel.MonthlyCardOnlinePayModel> GetMonthlyCardOnlinePays()
        {
            return CarDao.GetMonthlyCardOnlinePays();
        }

        /// <summary>
        /// 更新月卡缴费线上缴费记录上传状态
        /// </summary>
        /// <param name="autoId">自增ID</param>
        /// <param name="uploadStatus">上传状态 1:未上传 2: 上传失败 3: 上传成功</param>
        /// <returns>更新结果>0表示成功</returns>
        public int UpdateMonthlyCardOnlinePayUploadStatus(int autoId, int uploadStatus)
        {
            return CarDao.UpdateMonthlyCardOnlinePayUploadStatus(autoId, uploadStatus);
        }

        /// <summary>
        /// 获取车辆进场 颜色
        /// </summary>
        /// <param name="cardInId">入场流水编号</param>
        /// <returns>车辆进场 颜色</returns>
        public string GetPlateColor(long cardInId)
        {
            return this.CarInDao.GetPlateColor(cardInId);
        }
    }
}
