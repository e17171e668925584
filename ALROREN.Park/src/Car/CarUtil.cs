/*
 * Turns parking-record DataRows into in/out detail models, asks the file web service for image
 * URLs, probes that service, tests a stay against a ParkBlackList period and picks a plate color
 * from the plate text. GetCarOutDetail reads the entry sequence number, then runs GetCarInDetail
 * on the same row and model, then adds or overwrites the exit, charge and payment fields, so entry
 * columns go through a single mapping for both record kinds. All three GetCarPostionImgUrl
 * overloads lead into the one taking an IFileWebServices, and the class keeps no state of its own.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using ALROREN.Center.WSModel;
using ALROREN.Center.WSProxy;
using ALROREN.Center.WSProxy.FileWebServices;

namespace ALROREN.Park.Car
{
    /// <summary>
    /// 描述：停车工具类
    /// </summary>
    public static class CarUtil
    {


        /// <summary>
        /// 获取停车入场详细信息
        /// </summary>
        /// <param name="row"></param>
        /// <param name="model"></param>
        public static void GetCarInDetail(System.Data.DataRow row, CarInDetailModel model)
        {
            // AutoID is read without a DBNull check, so Convert throws InvalidCastException on a
            // null cell. Every column in this method is indexed directly, so a row missing any of
            // them throws ArgumentException instead of being skipped.
            model.AutoID = Convert.ToInt64(row["AutoID"]);
            //入库时间
            if (DBNull.Value != row["InDateTime"])
            {
                // When a checked cell is DBNull, the model's existing value is left untouched, so
                // a reused model keeps that field from an earlier fill.
                model.InDate = Convert.ToDateTime(row["InDateTime"]);
            }
            //入库控制器名
            if (DBNull.Value != row["InControllerNo"])
            {
                model.InControllerNo = Convert.ToString(row["InControllerNo"]);
            }
            //入库控制器编号
            if (DBNull.Value != row["InControlAddr"])
            {
                model.InControlAddr = Convert.ToInt32(row["InControlAddr"]);
            }
            //入库图片
            if (DBNull.Value != row["Photo_In"])
            {
                model.InPhoto = Convert.ToString(row["Photo_In"]);
            }
            //入库画布信息
            if (DBNull.Value != row["InCanvas_In"])
            {
                model.InInCanvas = Convert.ToString(row["InCanvas_In"]);
            }
            //入库车牌
            if (DBNull.Value != row["InLicensePlate"])
            {
                model.InLicensePlate = Convert.ToString(row["InLicensePlate"]);
            }
            //入库员编号
            if (DBNull.Value != row["Watch_In"])
            {
                model.InWatcher = Convert.ToInt32(row["Watch_In"]);
            }
            //入库备注
            if (DBNull.Value != row["InRemark"])
            {
                model.InRemark = Convert.ToString(row["InRemark"]);
            }
            //凭证图片
            if (DBNull.Value != row["Photo_Certificate"])
            {
                model.PhotoCertificate = Convert.ToString(row["Photo_Certificate"]);
            }
            //区域ID
            if (DBNull.Value != row["AreaID"])
            {
                model.AreaID = Convert.ToInt32(row["AreaID"]);
            }
            //流水类型(1.访客卡2.月固定车3.免费车)
            if (DBNull.Value != row["RecordType"])
            {
                model.RecordType = Convert.ToInt32(row["RecordType"]);
            }
            //是否是手工录入
            if (DBNull.Value != row["IsHandIn"])
            {
                // Convert.ToBoolean takes bool or numeric cells, where any nonzero value is true.
                // A text cell must read True or False, or the call throws FormatException.
                model.IsHandIn = Convert.ToBoolean(row["IsHandIn"]);
            }
            //是否是脱机录入
            if (DBNull.Value != row["IsOffLineIn"])
            {
                model.IsOffLineIn = Convert.ToBoolean(row["IsOffLineIn"]);
            }
            //入场车牌是否为系统识别
            if (DBNull.Value != row["IsRecgPlateIn"])
            {
                model.IsRecgPlateIn = Convert.ToBoolean(row["IsRecgPlateIn"]);
            }
            //图片被手工删除
            if (DBNull.Value != row["PhotoIsDel"])
            {
                model.PhotoIsDel = Convert.ToBoolean(row["PhotoIsDel"]);
            }
            //图片是否有被保存到本地缓存(true:已经保存 false:未保存)
            if (DBNull.Value != row["PhotoIsSaveLocal"])
            {
                model.PhotoIsSaveLocal = Convert.ToBoolean(row["PhotoIsSaveLocal"]);
            }
            //流水缴费状态(0:未收费 1:已付款 2.已对账)
            if (DBNull.Value != row["PayStatus"])
            {
                model.PayStatus = Convert.ToInt32(row["PayStatus"]);
            }
            //交班ID
            if (DBNull.Value != row["ExchangeID"])
            {
                model.ExchangeID = Convert.ToString(row["ExchangeID"]);
            }
            //备注
            if (DBNull.Value != row["Remark"])
            {
                model.Remark = Convert.ToString(row["Remark"]);
            }
        }


        /// <summary>
        /// 生成显示车位图片中车辆的图片连接
        /// </summary>
        /// <param name="imgFilePath">大图文件名</param>
        /// <returns></returns>
        public static string GetCarPostionImgUrl(string imgFilePath)
        {
            // Uses the file service from the factory's parameterless overload. The lookup and its
            // error handling live in the IFileWebServices overload.
            return GetCarPostionImgUrl(WSProxyFactory.GetFileWebService(), imgFilePath);
        }
        /// <summary>
        /// 生成显示车位图片中车辆的图片连接
        /// </summary>
        /// <param name="imgFilePath">大图文件名</param>
        /// <param name="fileServer"></param>
        /// <returns></returns>
        public static string GetCarPostionImgUrl(string imgFilePath, string fileServer)
        {
            // Runs the same lookup against the service built for the given fileServer, passing
            // false as the factory's second argument unchanged.
            return GetCarPostionImgUrl(WSProxyFactory.GetFileWebService(fileServer, false), imgFilePath);
        }

        /// <summary>
        /// 生成显示车位图片中车辆的图片连接
        /// </summary>
        /// <param name="fileWebServices"></param>
        /// <param name="imgFilePath">大图文件名</param>
        /// <returns></returns>
        public static string GetCarPostionImgUrl(IFileWebServices fileWebServices, string imgFilePath)
        {
            // Stays null unless the service returns at least one entry. Callers must treat null as
            // no URL, whether the call failed or the answer was empty.
            string url = null;

            // The service takes a batch of paths, so a one-element batch is built and the first
            // returned entry answers imgFilePath.
            ReqImgPathLst param = new ReqImgPathLst();
            param.ImgPathLst = new ReqImgPath[1];
            param.ImgPathLst[0] = new ReqImgPath();
            param.ImgPathLst[0].ImgPath = imgFilePath;

            try
            {
                var img= fileWebServices.GetImgUrl(param);

                // Only the first entry is used. A null response, a null list or an empty list all
                // leave url null.
                if (img != null && img.ImgPathDataLst != null && img.ImgPathDataLst.Length > 0)
                {
                    url = img.ImgPathDataLst[0].ImgPathUrl;
                } 
            }
            catch (Exception e)
            {
                // Any service error is logged as a warning along with the requested path and then
                // swallowed, so the method returns null instead of throwing.
                Center.Comm.Logger.GetRoot().Warn(string.Format("查找停车图片URL时出现错误。{0}", imgFilePath), e);
            } 
           
            return url;
        }

        /// <summary>
        /// 判断图片中心服务器连接是否正常
        /// </summary>
        /// <returns>正常返回true,非正常返回false</returns>
        public static bool CanGetPhoto()
        {
            try
            {
                // A new proxy is created on every call, and Load only serves as a reachability
                // probe; its result is ignored.
                IFileWebServices ws = WSProxyFactory.GetFileWebService();
                ws.Load();
                return true;
            }
            catch (Exception)
            {
                // Any exception, including one thrown while creating the proxy, counts as
                // unreachable, and the cause is not logged.
                return false;
            }
        }

        /// <summary>
        /// 判断车辆进出场长轻计费时间可停

        /// 检测

        /// </summary>
        /// <param name="parkBlack">长轻计费时长限定实体</param>
        /// <param name="sTime">车辆开始时间</param>
        /// <param name="eTime">车辆结束时间</param>
        /// <returns></returns>
        public static bool CheckTimeValid(ParkBlackList parkBlack, DateTime sTime, DateTime eTime)
        {
            // With S and E as the record's start and end, the branches match a stay that starts
            // inside and ends at or after E, covers the whole period, starts at or before S and
            // ends inside, or lies fully inside. The last branch is already covered by the second.
            // Touching only at an edge does not match. For S=08:00 and E=10:00, a stay from 09:00
            // to 11:00 matches the first branch. A stay from 10:00 to 11:00 fails sTime < E, and
            // one from 07:00 to 08:00 fails eTime > S, so both of these return true.
            if (((sTime >= parkBlack.StartDateTime && eTime >= parkBlack.StartDateTime && sTime < parkBlack.EndDateTime && eTime >= parkBlack.EndDateTime //车辆进出时间在长轻限定时长内
                || (sTime <= parkBlack.StartDateTime && eTime >= parkBlack.StartDateTime && sTime <= parkBlack.EndDateTime && eTime >= parkBlack.EndDateTime)//长轻白名单内
                || (sTime <= parkBlack.StartDateTime && eTime > parkBlack.StartDateTime && sTime <= parkBlack.EndDateTime && eTime <= parkBlack.EndDateTime)//车辆长轻限定时长小于进场时间(进场时间在长轻限定时长内)
                || (sTime >= parkBlack.StartDateTime && eTime >= parkBlack.StartDateTime && sTime <= parkBlack.EndDateTime && eTime <= parkBlack.EndDateTime)//车辆长轻限定时长大于进场时间(进场时间在长轻限定时长内)
                || (sTime == parkBlack.StartDateTime && eTime == parkBlack.EndDateTime)//时间段完全相同
                ))
                && !parkBlack.IsDelete//显示删除状态
                )
            {
                // false means the stay overlaps the limited period of a record not marked deleted.
                // A record with IsDelete true never matches, so it always yields true.
                return false;//包含
            }
            return true;//不包含
        }

        /// <summary>
        /// 获取停车离场详细信息
        /// </summary>
        /// <param name="row"></param>
        /// <param name="model"></param>
        public static void GetCarOutDetail(System.Data.DataRow row, CarOutDetailModel model)
        {
            //入口控制机流水号
            if (row.Table.Columns.Contains("CardInID") && !(row["CardInID"] is DBNull))
            {
                // CardInID is read before GetCarInDetail runs. The assignments after that call run
                // later, so they override anything the entry mapping set.
                model.InSeqNo = Convert.ToInt64(row["CardInID"]);
            }
            // Unlike the guarded reads around it, GetCarInDetail indexes its columns without
            // Columns.Contains. An out-record row must therefore still carry every entry column,
            // such as AutoID and Photo_In, or this call throws.
            GetCarInDetail(row, model);
            //入账时间
            if (row.Table.Columns.Contains("InDateTime") && !(row["InDateTime"] is DBNull))
            {
                // InDate is set again from the same column GetCarInDetail already used. InDateTime
                // is filled only here, so it keeps its prior value when the column is absent or
                // DBNull.
                model.InDate = Convert.ToDateTime(row["InDateTime"]);
                model.InDateTime = Convert.ToDateTime(row["InDateTime"]);
            }
            //出账时间
            if (row.Table.Columns.Contains("OutDateTime") && !(row["OutDateTime"] is DBNull))
            {
                model.OutDate = Convert.ToDateTime(row["OutDateTime"]);
                model.OutDateTime = Convert.ToDateTime(row["OutDateTime"]);
            }
            //出口控制器名
            if (row.Table.Columns.Contains("OutControllerNo") && !(row["OutControllerNo"] is DBNull))
            {
                model.OutControllerNo = Convert.ToString(row["OutControllerNo"]);
            }
            //出口控制器编号
            if (row.Table.Columns.Contains("OutControlAddr") && !(row["OutControlAddr"] is DBNull))
            {
                model.OutControlAddr = Convert.ToInt32(row["OutControlAddr"]);
            }
            //出库图片
            if (row.Table.Columns.Contains("Photo_Out") && !(row["Photo_Out"] is DBNull))
            {
                model.OutPhoto = Convert.ToString(row["Photo_Out"]);
            }
            // 分段取证集合
            if (row.Table.Columns.Contains("PlatePhoto_Out") && !(row["PlatePhoto_Out"] is DBNull))
            {
                model.OutPlatePhoto = Convert.ToString(row["PlatePhoto_Out"]);
            }
            // 出库画布信息
            if (row.Table.Columns.Contains("InCanvas_Out") && !(row["InCanvas_Out"] is DBNull))
            {
                model.OutInCanvas = Convert.ToString(row["InCanvas_Out"]);
            }
            // 出库车牌
            if (row.Table.Columns.Contains("OutLicensePlate") && !(row["OutLicensePlate"] is DBNull))
            {
                model.OutLicensePlate = Convert.ToString(row["OutLicensePlate"]);
            }
            // 出库员编号
            if (row.Table.Columns.Contains("Watch_Out") && !(row["Watch_Out"] is DBNull))
            {
                model.OutWatcher = Convert.ToInt32(row["Watch_Out"]);
            }
            // 出库备注
            if (row.Table.Columns.Contains("OutRemark") && !(row["OutRemark"] is DBNull))
            {
                model.OutRemark = Convert.ToString(row["OutRemark"]);
            }
            // 停驻时间
            if (row.Table.Columns.Contains("ParkTime") && !(row["ParkTime"] is DBNull))
            {
                // ParkTime, ChargeTime and PresentTime are copied as stored, without unit
                // conversion; CarPositionInfo.ParkTime instead computes minutes from InDate.
                model.ParkTime = Convert.ToInt64(row["ParkTime"]);
            }
            // 计费时长
            if (row.Table.Columns.Contains("ChargeTime") && !(row["ChargeTime"] is DBNull))
            {
                model.ChargeTime = Convert.ToInt64(row["ChargeTime"]);
            }
            //优惠时长
            if (row.Table.Columns.Contains("PresentTime") && !(row["PresentTime"] is DBNull))
            {
                model.PresentTime = Convert.ToInt64(row["PresentTime"]);
            }
            //停车费用
            if (row.Table.Columns.Contains("Charge") && !(row["Charge"] is DBNull))
            {
                // Charge, Aeceivable, Amount and Discount are each copied on their own, and
                // nothing here checks that they agree.
                model.Charge = Convert.ToDecimal(row["Charge"]);
            }
            //应收费用
            if (row.Table.Columns.Contains("Aeceivable") && !(row["Aeceivable"] is DBNull))
            {
                model.Aeceivable = Convert.ToDecimal(row["Aeceivable"]);
            }
            //实收费用
            if (row.Table.Columns.Contains("Amount") && !(row["Amount"] is DBNull))
            {
                model.Amount = Convert.ToDecimal(row["Amount"]);
            }
            //付款方式
            if (row.Table.Columns.Contains("PayType") && !(row["PayType"] is DBNull))
            {
                model.PayType = Convert.ToInt32(row["PayType"]);
            }
            //折扣
            if (row.Table.Columns.Contains("Discount") && !(row["Discount"] is DBNull))
            {
                model.Discount = Convert.ToDecimal(row["Discount"]);
            }
            //支付币种ID
            if (row.Table.Columns.Contains("CurrencyID") && !(row["CurrencyID"] is DBNull))
            {
                model.CurrencyID = Convert.ToInt32(row["CurrencyID"]);
            }
            //手持终端机编号
            if (row.Table.Columns.Contains("PsamCardNo") && !(row["PsamCardNo"] is DBNull))
            {
                model.PsamCardNo = Convert.ToString(row["PsamCardNo"]);
            }
            //付款卡号
            if (row.Table.Columns.Contains("PayCardNo") && !(row["PayCardNo"] is DBNull))
            {
                model.PayCardNo = Convert.ToString(row["PayCardNo"]);
            }
            //是否免费
            if (row.Table.Columns.Contains("IsFree") && !(row["IsFree"] is DBNull))
            {
                model.IsFree = Convert.ToBoolean(row["IsFree"]);
            }
            //是否是中心收费
            if (row.Table.Columns.Contains("IsCenterCharge") && !(row["IsCenterCharge"] is DBNull))
            {
                model.IsCenterCharge = Convert.ToBoolean(row["IsCenterCharge"]);
            }
            //计费开始时间
            if (row.Table.Columns.Contains("StDateTime") && !(row["StDateTime"] is DBNull))
            {
                // Charge start and end come from StDateTime and EndDateTime, not from the in/out
                // columns, so they can differ from InDateTime and OutDateTime.
                model.ChargeStartDate = Convert.ToDateTime(row["StDateTime"]);
            }
            //计费结束时间
            if (row.Table.Columns.Contains("EndDateTime") && !(row["EndDateTime"] is DBNull))
            {
                model.ChargeEndDate = Convert.ToDateTime(row["EndDateTime"]);
            }
            //收费员ID
            if (row.Table.Columns.Contains("Charger") && !(row["Charger"] is DBNull))
            {
                model.Charger = Convert.ToInt32(row["Charger"]);
            }
            //收费时间
            if (row.Table.Columns.Contains("ChargeDateTime") && !(row["ChargeDateTime"] is DBNull))
            {
                model.ChargeDate = Convert.ToDateTime(row["ChargeDateTime"]);
                // ChargeDateTime copies ChargeDate, so the two fields match after any fill where
                // this column is present.
                model.ChargeDateTime = model.ChargeDate;
            }
            //收费流水ID
            if (row.Table.Columns.Contains("TollID") && !(row["TollID"] is DBNull))
            {
                model.TollID = Convert.ToInt64(row["TollID"]);
            }
            //是否手工离场
            if (row.Table.Columns.Contains("IsHandOut") && !(row["IsHandOut"] is DBNull))
            {
                model.IsHandOut = Convert.ToBoolean(row["IsHandOut"]);
            }
            //是否是脱机离场
            if (row.Table.Columns.Contains("IsOffLineOut") && !(row["IsOffLineOut"] is DBNull))
            {
                model.IsOffLineOut = Convert.ToBoolean(row["IsOffLineOut"]);
            }
            //离场车牌是否为系统识别
            if (row.Table.Columns.Contains("IsRecgPlateOut") && !(row["IsRecgPlateOut"] is DBNull))
            {
                model.IsRecgPlateOut = Convert.ToBoolean(row["IsRecgPlateOut"]);
            }
            //入场流水明细对应的GUID
            if (row.Table.Columns.Contains("Park_InDataDetailId") && !(row["Park_InDataDetailId"] is DBNull))
            {
                model.Park_InDataDetailAutoId = Convert.ToString(row["Park_InDataDetailId"]);
            }
            //票据号
            if (row.Table.Columns.Contains("BillSN") && !(row["BillSN"] is DBNull))
            {
                model.BillNo = Convert.ToString(row["BillSN"]);
            }
            // 出场车牌优先
            if (!string.IsNullOrEmpty(model.OutLicensePlate))
            {
                // Runs last so it sees the plates mapped above. The exit plate wins when it is
                // non-empty; for example, an OutLicensePlate of "" with an InLicensePlate of "A1"
                // gives "A1".
                model.LicensePlate = model.OutLicensePlate;
            }
            else
            {
                // If the InLicensePlate column was DBNull, this takes whatever the model held
                // before, which may be null.
                model.LicensePlate = model.InLicensePlate;
            }
        }

        /// <summary>
        /// 根据车牌号码判断车牌颜色
        /// </summary>
        /// <param name="carNo">车牌号码</param>
        /// <returns></returns>
        public static string GetPlateColor(string carNo)
        {
            if (!string.IsNullOrEmpty(carNo))
            {
                // Null, empty and plates shorter than eight characters all fall through to "蓝".
                if (carNo.Length >= 8)
                {
                    //车牌最后一位为西
                    if (System.Text.Encoding.ASCII.GetBytes(carNo.Substring(carNo.Length - 1))[0] < 122)
                    {
                        // Reached when the last character's ASCII byte is below 122.
                        // Encoding.ASCII turns any non-ASCII character into '?' (63), so a Chinese
                        // last character also lands here. For "AB123456", the last byte is '6' =
                        // 54, which gives "绿".
                        return "绿";
                    }
                }
            }
            // Also returned for eight-or-more-character plates whose last character has byte 122
            // or above, such as 'z'.
            return "蓝";
        }
    }
}
