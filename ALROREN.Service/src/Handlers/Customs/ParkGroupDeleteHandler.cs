/*
 * Deletes a user group by numeric id, refusing groups that are still in use. An id that will not
 * parse returns a 500 packet directly. Every later failure, including the in-use and not-found
 * cases, is thrown inside the try and converted to Code 500 with the message.
 */
using System;

using ALROREN.Center.Comm.Packets;
using ALROREN.Service.Configurations;
using ALROREN.Pub;
using ALROREN.Pub.Card;

namespace ALROREN.Service.Handlers.Customs
{
    public class ParkGroupDeleteHandler:HandlerBase
    {
        public ParkGroupDeleteHandler(ServiceItemElement config) : base(config) { }

        #region Override Handle Method

        /// <summary>
        /// 处理业务请求
        /// </summary>
        /// <param name="req">请求上下文</param>
        /// <returns>返回</returns>
        public override JsonPacket Handle(JsonPacket req)
        {
            ResJsonPacket resp = new ResJsonPacket();
            int iID = 0;

            if (req.Data["id"] == null || !int.TryParse(req.Data["id"].ToString(), out iID))
            {
                return new ResJsonPacket(false, 500, "组号输入参数无效");
            }            
            try
            {
                PubFactory pubFactory = new PubFactory();
                ICardService cardService = pubFactory.GetService<ICardService>();
                // The in-use check runs before the delete, so a group that is still referenced is
                // never removed.
                if (cardService.IsUserGroupId(iID))
                {
                    throw new Exception("不能删除已应用的组号");
                }
                int result = cardService.DeleteUserGroupM(iID);
                // The return value is treated as a row count: 0 means no group had this id.
                if (result > 0)
                {
                    resp.Code = 200;
                    resp.Status = true;
                }
                else
                {
                    throw new Exception("不存在该组号，请重新输入");
                }
            }
            catch (System.Exception oEx)
            {
                resp.Code = 500;
                resp.Status = false;
                resp.Message = oEx.Message;
            }            
            return resp;
        }               
        #endregion
    }
}
