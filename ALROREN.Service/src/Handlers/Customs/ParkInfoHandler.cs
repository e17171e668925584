/*
 * Returns the cars currently parked inside, filtered and paged according to the request. Handle
 * first checks that any rowindex and pagesize are non-negative integers. It then builds a car-in
 * query from the request data fields and fails early on a badly formatted time. It asks the park
 * car service for matching records. ConvertTo cuts one page from the results and turns each record
 * into a JSON object with plate, card, times, parking minutes and photo. Service errors become a
 * 500 packet and are logged.
 */
using ALROREN.Center.Comm;
using ALROREN.Center.Comm.Packets;
using ALROREN.Park;
using ALROREN.Park.Car;
using tordenia.os.Util;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DateUtil = ALROREN.Center.Comm.DateUtil;

namespace ALROREN.Service.Handlers.Customs
{
    /// <summary>
    /// 深圳协议查看场内信息
    /// </summary>
    public class ZallelinResResult
    {
        /// <summary>
        /// 通讯结果，0表示通讯成功，其他值表示出错
        /// </summary>
        [Newtonsoft.Json.JsonProperty("ErrCode")]
        public int ErrCode { get; set; }
    }

    /// <summary>
    /// 停车场入场信息处理器
    /// </summary>
    public class ParkInInfoHandler : HandlerBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="config">配置对象</param>
        public ParkInInfoHandler(Configurations.ServiceItemElement config) : base(config) { }

        /// <summary>
        /// 处理请求
        /// </summary>
        /// <param name="req">请求对象</param>
        /// <returns>返回的Json对象</returns>
        public override JsonPacket Handle(JsonPacket req)
        {
            #region 参数检查

            var refuelInConditionModel = req as ReqJsonPacketBase;
            // Paging values are checked only when QueryFormat is a JSON object, and an invalid
            // value throws instead of returning a packet.
            if (refuelInConditionModel.QueryFormat != null && refuelInConditionModel.QueryFormat is JObject)
            {
                if (refuelInConditionModel.QueryFormat["rowindex"] != null && refuelInConditionModel.QueryFormat["rowindex"].ToString() != "")
                {
                    string str = refuelInConditionModel.QueryFormat["rowindex"].ToString();
                    var rowindex = 0;
                    if (!int.TryParse(str, out rowindex))
                    {
                        throw new Exception(string.Format("开始行索引无效:{0}", str));
                    }
                    else
                    {
                        // Zero is allowed for both values; a page size of 0 later means the whole
                        // list is returned.
                        if (rowindex < 0)
                        {
                            throw new Exception(string.Format("开始行索引无效:{0}", rowindex));
                        }
                    }
                }

                if (refuelInConditionModel.QueryFormat["pagesize"] != null && refuelInConditionModel.QueryFormat["pagesize"].ToString() != "")
                {
                    string str = refuelInConditionModel.QueryFormat["pagesize"].ToString();
                    var pagesize = 0;
                    if (!int.TryParse(str, out pagesize))
                    {
                        throw new Exception(string.Format("最大返回行数无效:{0}", str));
                    }
                    if (pagesize < 0)
                    {
                        throw new Exception(string.Format("最大返回行数无效:{0}", pagesize));
                    }
                }
            }

            #endregion

            CarInConditionModel con = new CarInConditionModel();

            #region 组织查询参数

            if (req.Data != null && req.Data["credentialtype"] != null)
            {
                con.CardMaterial = req.Data["credentialtype"].ToString();
            }

            if (req.Data != null && req.Data["credential"] != null)
            {
                con.LicensePlate = req.Data["credential"].ToString();
            }
            if (req.Data != null && req.Data["searchLike"] != null)
            {
                // Only the exact string "1" turns on fuzzy plate matching, so "true" or "2" mean
                // an exact match.
                con.SearchLike = ("1" == req.Data["searchLike"].ToString()) ? true : false;
            }
            else
            {
                con.SearchLike = false;
            }

            // Photos are requested for any non-empty getphoto value other than "0".
            if (req.Data != null && req.Data["getphoto"] != null && req.Data["getphoto"].ToString() != "" && req.Data["getphoto"].ToString() != "0")
            {
                con.GetPhoto = true;
            }
            else
            {
                con.GetPhoto = false;
            }

            DateTime queryTime;
            if (req.Data != null && req.Data["starttime"] != null && !string.IsNullOrEmpty(req.Data["starttime"].ToString()))
            {
                // Times must match "yyyy-MM-dd HH:mm:ss" exactly, e.g. "2020-01-05 08:30:00"; a
                // bad start or end time returns a 500 packet before any query runs.
                if (!DateTime.TryParseExact(req.Data["starttime"].ToString(), "yyyy-MM-dd HH:mm:ss", new CultureInfo("zh-CN", true), DateTimeStyles.None, out queryTime))
                {
                    return new ResJsonPacket(false, 500, "非法的开始时间格式");
                }
                else
                {
                    con.InDate = queryTime;
                }
            }
            if (req.Data != null && req.Data["endtime"] != null && !string.IsNullOrEmpty(req.Data["endtime"].ToString()))
            {
                if (!DateTime.TryParseExact(req.Data["endtime"].ToString(), "yyyy-MM-dd HH:mm:ss", new CultureInfo("zh-CN", true), DateTimeStyles.None, out queryTime))
                {
                    return new ResJsonPacket(false, 500, "非法的结束时间格式");
                }
                else
                {
                    con.OutDate = queryTime;
                }
            }

            #endregion

            #region 执行查询

            ResJsonPacket resJson = new ResJsonPacket();
            resJson.Code = 200;
            resJson.Status = true;

            try
            {
                ParkFactory factory = new ParkFactory();

                var carService = factory.GetService<ICarService>();

                // A null list leaves the success packet with no data, total or row index set.
                List<CarInModel> list = carService.GetCurrCarInList(con);
                if (list != null)
                {
                    ConvertTo(resJson, list, refuelInConditionModel.QueryFormat);
                }
            }
            catch (Exception ex)
            {
                // Any exception from the service or the conversion turns the packet into a failure
                // that carries the exception message.
                resJson.Code = 500;
                resJson.Status = false;
                resJson.Message = ex.Message;
                tordenia.os.Util.Logger.GetRoot().Error("根据查询条件获取当前（未出场）的停车场入场记录时出现错误:", ex);
            }

            #endregion

            return resJson;
        }

        /// <summary>
        /// Paging happens here and not in the query: the full list is fetched, and only the
        /// requested slice is converted. Without both paging keys, every record from index 0 is
        /// returned.
        /// </summary>
        protected virtual void ConvertTo(ResJsonPacket ret, List<CarInModel> list, JToken queryFormat = null)
        {
            JArray arr = new JArray();



            int rowIndex = 0;

            int total = list.Count();
            int pageSize = total;
            object[] itemlist = list.ToArray();
            if (queryFormat != null && queryFormat["rowindex"] != null && queryFormat["rowindex"].ToString() != ""
                && queryFormat["pagesize"] != null && queryFormat["pagesize"].ToString() != "")
            {
                rowIndex = int.Parse(queryFormat["rowindex"].ToString());
                int psize = int.Parse(queryFormat["pagesize"].ToString());
                // A start index past the end resets to the first row rather than returning an
                // empty page, e.g. total 25 with rowindex 30 starts at 0.
                if (!(rowIndex < total))
                {
                    rowIndex = 0;
                }
                if (psize > 0)
                {
                    pageSize = psize;
                }
            }
            ret.RowIndex = rowIndex;
            ret.Total = total;
            bool canGetPhoto = CarUtil.CanGetPhoto();
            // Stops at the page size or the end of the list, whichever comes first, e.g. total 25,
            // rowindex 20, pagesize 10 yields rows 20 to 24, five items.
            for (int i = 0; i < pageSize && rowIndex < total; i++, rowIndex++)
            {
                // Casting to dynamic picks the ConvertTo overload from the item's runtime type,
                // here the CarInModel overload; the photo setting is read once for the whole page.
                arr.Add(ConvertTo((dynamic)itemlist[rowIndex], canGetPhoto));
            }
            ret.Data = arr;
        }

        protected JObject ConvertTo(CarInModel item, bool canGetPhoto)
        {
            JObject rs = new JObject();
            rs["cardInId"] = item.SeqNo.ToString();
            if (item.CardNo != null)
            {
                rs["numno"] = item.CardNo;
            }
            else
            {
                rs["numno"] = "";
            }
            if (item.LicensePlate != null)
            {
                rs["carno"] = item.LicensePlate;
            }
            else
            {
                rs["carno"] = "";
            }
            // The entry time and parking time are both omitted when the entry date is empty.
            if (!DateUtil.IsEmpty(item.InDate))
            {
                rs["entertime"] = DateUtil.Format(item.InDate);
                TimeSpan ts1 = new TimeSpan(item.InDate.Ticks);
                TimeSpan ts2 = new TimeSpan(DateTime.Now.Ticks);
                double spanTime = ts2.Subtract(ts1).TotalMinutes;
                // Minutes parked are rounded up, e.g. entry at 10:00:30 and now 10:05:00 gives 4.5
                // minutes, reported as "5".
                int iSpan = Convert.ToInt32(Math.Ceiling(spanTime));
                rs["parkingtime"] = iSpan.ToString();
            }
            if (item.CarPlace != null)
            {
                rs["parkposi"] = item.CarPlace;
            }
            else
            {
                rs["parkposi"] = "";
            }
            /*卡类型*/
            rs["functype"] = item.CardMaterialID;
            if (!DateUtil.IsEmpty(item.IssueDate))
            {
                rs["issuedate"] = DateUtil.Format(item.IssueDate);
            }
            if (!DateUtil.IsEmpty(item.StartDate))
            {
                rs["startdate"] = DateUtil.Format(item.StartDate);
            }
            if (!DateUtil.IsEmpty(item.ExpiryDate))
            {
                rs["expirydate"] = DateUtil.Format(item.ExpiryDate);
            }
            if (item.UserName != null)
            {
                rs["username"] = item.UserName;
            }
            if (item.InPhoto != null)
            {
                // When photos can be fetched, the stored photo value is turned into an image URL;
                // otherwise it is returned unchanged.
                rs["photoin"] = canGetPhoto ? CarUtil.GetCarPostionImgUrl(item.InPhoto) : item.InPhoto;
            }
            else
            {
                rs["photoin"] = "";
            }
            // The card group type appears only when it is positive, so clients must treat the
            // field as optional.
            if (item.CardGroupType > 0)
            {
                rs["cardGroupType"] = item.CardGroupType.ToString();
            }
            return rs;
        }
    }
}
