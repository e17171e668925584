/*
 * Handles exit-gate notifications by specialising the entry notice handler for exits. For QR-code
 * credentials, BeforeNotice first looks for a car waiting to pay at the device within a configured
 * time window and returns that car's charge info. Otherwise it applies a switch that allows scans
 * only while a car is at the exit, or it looks up the current parking record and tells the caller
 * either to proceed (300) or to enter a plate (700). GetResult turns the controller's reply
 * package into a code, a message and a "result" field, and attaches charge info when the exit
 * check passes. CreateChargeInfo can clone the calculation, creates an Alipay order from it and
 * adds the currency and an optional area number.
 */
using System;
using TordeNia.CardSystem.Server.Pkts;
using ALROREN.Park.Car;
using ALROREN.Service.Handlers;
using ALROREN.Service.Handlers.Customs;
using ALROREN.Service.Configurations;
using ALROREN.Service.Packages;


using ALROREN.Center.Comm.Packets;
using ALROREN.Center.WSModel;
using ALROREN.Park.Charge;
using ALROREN.Pub.SysInfoSet;
using ALROREN.Pub;
using ALROREN.Park;
using Newtonsoft.Json.Linq;
using tordenia.os.Util;

namespace ALROREN.Service.Handlers.HttpServices
{
    public class ParkOutNoticeHandler : ParkInNoticeHandler
    {
        protected virtual bool DirectlyOutOnScanOutQrcode
        {
            get
            {
                var v = System.Configuration.ConfigurationManager.AppSettings["DirectlyOutOnScanOutQrcode"];
                try
                {
                    // Only the exact lowercase "true" enables this; "True" gives false.
                    return !string.IsNullOrEmpty(v) && v.Equals("true");
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// The value is in minutes and times 60 is passed on, so the default 5 becomes 300; a
        /// missing setting makes int.Parse throw, which is caught.
        /// </summary>
        public static int ValidTime4WaitChargeInfo
        {
            get
            {
                var v = System.Configuration.ConfigurationManager.AppSettings["ValidTime4WaitChargeInfo"];
                try
                {
                    return int.Parse(v);
                }
                catch (Exception)
                {
                    return 5;
                }
            }
        }
        
        public ParkOutNoticeHandler(ServiceItemElement config)
            : base(config)
        {

        }

        protected override ResJsonPacket BeforeNotice(int deviceID, byte credentialType, string credential, string openId, byte scanToolType,bool checkWaitingCar)
        {
            // Any credential other than a QR code is handled entirely by the base handler.
            if (credentialType != (byte)CredentialTypeEnum.QrCode)
                return base.BeforeNotice(deviceID, credentialType, credential, openId,scanToolType, checkWaitingCar);

            ParkFactory pkFac = new ParkFactory();
            ICarService carService = pkFac.GetService<ICarService>();

            ResJsonPacket ret = new ResJsonPacket();
            JObject chargeInfo = new JObject();

            WaitPayModel model = null;

            // When checkWaitingCar is false, model stays null and the waiting-payment branch is
            // skipped.
            if (checkWaitingCar)
            {
                model = carService.GetLastWaitPay(deviceID, ValidTime4WaitChargeInfo * 60);
            }

            if (model != null)
            {
                //扫码离场，若有等待支付的车辆，直接显示其收费信息
                ret.Code = 200;
                ret.Status = true;
                // The order is built on a copy of the waiting calculation; if order creation
                // fails, the exception is not caught in this method and leaves BeforeNotice.
                chargeInfo = CreateChargeInfo(model.CalcId, openId, true);
                chargeInfo["result"] = "0";
                ret.Data = chargeInfo;
            }
            else if("true".Equals(tordenia.os.Util.Config.Get("OnlyAllowScanQrcodeWhenCarAtExit")))
            {
                ret.Code = 500;
                ret.Status = false;
                ret.Message = "仅允许出口有车辆时扫码";
            }
            else
            {
                //否则，查询场内订单
                CarInModel carInModel = carService.GetCurrCarIn(openId, credential);

                // Code 300 is returned if a record exists, a credential was given, or direct exit
                // is enabled. Data is set only in the two inner cases, so a credential with no
                // record leaves Data unset.
                if (carInModel != null || !string.IsNullOrEmpty(credential) || DirectlyOutOnScanOutQrcode)
                {
                    ret.Code = 300;
                    ret.Status = true;

                    if (carInModel != null)
                    {
                        chargeInfo["carno"] = carInModel.LicensePlate;
                        ret.Data = chargeInfo;
                    }
                    else if (string.IsNullOrEmpty(credential) && DirectlyOutOnScanOutQrcode)
                    {
                        // With no credential and direct exit enabled, a fixed plate value is
                        // supplied so that the reply still carries a carno.
                        chargeInfo["carno"] = "1234567";
                        ret.Data = chargeInfo;
                    }
                }
                else
                {
                    ret.Code = 700;
                    ret.Status = false;
                    // When a credential was supplied, the message asks the user to re-enter the
                    // plate; otherwise it just asks them to enter it.
                    ret.Message = string.Format("未找到入场记录，请{0}输入车牌", string.IsNullOrEmpty(credential)?"":"重新");
                }
            }
            return ret;

        }

        protected override ResJsonPacket GetResult(string controllerNo, byte credentialType, string credential, byte scanToolType, string openId, X5001ResPackage retPackage)
        {
            ResJsonPacket ret = new ResJsonPacket();
            // The reply defaults to failure, and only a Normal check result changes it to 200.
            ret.Code = 500;
            ret.Status = false;

            JObject chargeInfo = new JObject();

            int result = 0;

            if (retPackage == null ||
                retPackage.Status != 0)
            {
                ret.Message = "不允许出场，其它原因";
                // 255 covers both a missing reply and a nonzero controller status; 5 marks a reply
                // from an entry gate.
                result = 255;
            }
            else if (retPackage.InOutFlag == (byte)EnumInOutFlag.In)
            {
                ret.Message = "入口无法出场";
                result = 5;
            }
            else
            {
                if (retPackage.InOutCheckResult == (int)EnumInOutCheckResult.Normal)
                {
                    ret.Code = 200;
                    ret.Status = true;
                }

                // A non-normal check result still sets the message and the result code, but keeps
                // Code 500 and adds no charge info.
                ret.Message = retPackage.GetInOutCheckResultDesc();
                result = retPackage.InOutCheckResult;

                // Without a positive calculation ID the data holds only the result field.
                if (ret.Status && retPackage.CalcId > 0)
                {
                    chargeInfo = CreateChargeInfo(retPackage.CalcId, openId, true);
                }
            }

            // The result is written as a string on every path, so callers can always read it from
            // Data.
            chargeInfo["result"] = result.ToString();
            ret.Data = chargeInfo;

            return ret;
        }
         
        public static JObject CreateChargeInfo(long calcId, string openId, bool cloneCalc)
        {
            ParkFactory pkFac = new ParkFactory();
            CalcBase cc = pkFac.CreateCalculator();
            long newCalcId = calcId;
            if (cloneCalc)
                newCalcId = cc.CloneTempChargeInfo(calcId);

            CalcResult calcRet = cc.CreateOrder(newCalcId, openId, PayType.Alipay);

            if (!calcRet.Success)
                throw new Exception(calcRet.Message);

            PubFactory pubFac = new PubFactory();
            ISysInfoSetService sysIsService = pubFac.GetService<ISysInfoSetService>();
            string tariffCur = sysIsService.GetItemValue("Parking", "TariffCur");

            var jobj = calcRet.ToJObject(tariffCur);
            jobj["calcId"] = newCalcId.ToString();
            // Area numbers are added only when this setting is exactly "true".
            if (System.Configuration.ConfigurationManager.AppSettings["EnableABCharge"] == "true")
            {
                //多区域计费
                ICarService carService = pkFac.GetService<ICarService>();
                // The current entry record is found by the openId and by the plate from the order
                // JSON.
                CarInModel carInModel = carService.GetCurrCarIn(openId, jobj["carno"].ToString());
                if (carInModel != null && !string.IsNullOrEmpty(carInModel.RecordFlag))
                {
                    // Only the flags "A" and "B" add chargeAreaNumber, and its value comes from
                    // the matching setting; any other flag leaves the field out.
                    switch (carInModel.RecordFlag)
                    {
                        case "A":
                            jobj["chargeAreaNumber"] = System.Configuration.ConfigurationManager.AppSettings["NumParkA"];
                            break;
                        case "B":
                            jobj["chargeAreaNumber"] = System.Configuration.ConfigurationManager.AppSettings["NumParkB"];
                            break;
                    }
                }
            }
            return jobj;
        }


       
    }
}
