/*
 * Authenticates a merchant by numeric ID and password, counts failed attempts against a
 * configurable limit and locks the account once that limit is reached. Handle first checks the
 * request fields and throws if one is missing or bad. It then loads the merchant record through
 * the park business service. A wrong password updates the stored failure counter, and a correct
 * one resets it and returns the merchant data together with the tariff currency from system
 * settings. The outcome is carried in Code: 1 unknown ID, 2 locked, 3 wrong password, 200 success,
 * 500 error during lookup or update.
 */
using System;
using TordeNia.CardSystem.Server;
using TordeNia.CardSystem.Server.Pkts;
using tordenia.os.Util;
using ALROREN.Park.BusinessSet;
using ALROREN.Pub.SysInfoSet;
using ALROREN.Center.Comm.Packets;
using ALROREN.Park;
using ALROREN.Pub;
using ALROREN.Service.Configurations;
using ALROREN.Service.Handlers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ALROREN.Service.Handlers.HttpServices;

namespace ALROREN.Service.Handlers.Customs
{
    public class ParkBusinessLoginHandler : HandlerBase
    {
        /// <summary>
        /// The setting is read again on every access, and 3 is used when it is missing or empty, or
        /// when it is not an integer, because the exception from int.Parse is caught.
        /// </summary>
        public static int MaxLoginFailNum
        {
            get
            {
                try
                {
                    var s = System.Configuration.ConfigurationManager.AppSettings["login.fail.maxNum"];
                    if (string.IsNullOrEmpty(s))
                        return 3;
                    return int.Parse(System.Configuration.ConfigurationManager.AppSettings["login.fail.maxNum"]);
                }
                catch (Exception)
                {
                    return 3;
                }
            }
        }
        
        public ParkBusinessLoginHandler(ServiceItemElement config)
            : base(config)
        {

        }

        /// <summary>
        /// Validation exceptions are thrown before the try block, so they reach the caller instead
        /// of becoming a Code 500 packet.
        /// </summary>
        public override JsonPacket Handle(JsonPacket req)
        {
            if (req.Data == null)
            {
                throw new Exception("参数为空");
            }

            int businessID = 0;
            string psw = null;

            // TryParse also rejects values with non-digit characters, so only a string that parses
            // to an int passes.
            if (req.Data["businessID"] == null || req.Data["businessID"].ToString() == ""
                || !int.TryParse(req.Data["businessID"].ToString(), out businessID))
            {
                throw new Exception("商家编号为空或无效");
            }

            if (req.Data["password"] == null || req.Data["password"].ToString() == "")
            {
                throw new Exception("密码为空");
            }
            else
            {
                psw = req.Data["password"].ToString();
            }

            ResJsonPacket ret = new ResJsonPacket();

            ParkFactory pkFac = new ParkFactory();
            IBusinessSetService bsService = pkFac.GetService<IBusinessSetService>();

            PubFactory pubFac = new PubFactory();
            ISysInfoSetService sysIsService = pubFac.GetService<ISysInfoSetService>();

            try
            {
                BusinessSetModel currBs = bsService.GetBusinessSet(businessID);

                if (currBs == null)
                {
                    ret.Code = 1;
                    ret.Message = "商家编号不存在";
                }
                else if (currBs.Status == (byte)BusinessStatusEnum.Locked)
                {
                    ret.Code = 2;
                    ret.Message = "商家已经被锁定，请联系管理员解锁";
                }
                else if (currBs.Psw != psw)
                {
                    // Example with the default limit of 3: a stored count of 1 becomes 2 and the
                    // reply says 1 try is left; the next failure reaches 3, sets the status to
                    // Locked and saves the lock.
                    ret.Code = 3;
                    currBs.LoginFailNum++;
                    currBs.UpdateDate = DateTime.Now;

                    if (currBs.LoginFailNum >= MaxLoginFailNum)
                    {
                        currBs.Status = (byte)BusinessStatusEnum.Locked;
                        ret.Message = "密码无效。已达到允许的登录失败次数上限，账户将被锁定";
                    }
                    else
                    {
                        // MaxLoginFailNum is read from configuration again here, separately from
                        // the check above.
                        ret.Message = string.Format("密码无效，您还可以尝试{0}次", MaxLoginFailNum - currBs.LoginFailNum);
                    }
                    // Saving here is what carries the counter across requests; without it the
                    // limit could never be reached.
                    bsService.UpdateBusinessSet(currBs);
                }
                else
                {
                    // The record is written only when the counter is nonzero, so a clean login
                    // causes no update.
                    if (currBs.LoginFailNum > 0)
                    {
                        currBs.LoginFailNum = 0;
                        currBs.UpdateDate = DateTime.Now;
                        bsService.UpdateBusinessSet(currBs);
                    }
                    string tariffCur = sysIsService.GetItemValue("Parking", "TariffCur");
                    ret.Data = currBs.ToJObject(tariffCur);
                    ret.Code = 200;
                    ret.Status = true;
                }
            }
            catch (Exception ex)
            {
                // Any service exception ends up here, including one from a save after a wrong
                // password, and it replaces the Code 3 reply with 500 and the exception text.
                ret.Code = 500;
                ret.Status = false;
                ret.Message = ex.Message;
            }
            return ret;
        }

        
    }
}
