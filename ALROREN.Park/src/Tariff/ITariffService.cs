/*
 * Declares the WCF contract for tariff setup: listing the chargeable car types, and add, update,
 * delete, existence check and query operations for month tariffs and for temporary tariffs. Only
 * members marked OperationContract are exposed to clients. The two query-by-id overloads carry
 * explicit operation names, because WCF needs every operation in a contract to have a unique name
 * and the overloads would otherwise clash. Its methods match the TariffDao interface method for
 * method.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace ALROREN.Park.Tariff
{
    /// <summary>
    /// Marks the interface as a WCF service contract that clients bind to over the service channel.
    /// </summary>
    [ServiceContractAttribute]
    public interface ITariffService
    {
        /// <summary>
        /// 获取停车场的收费车型列表
        /// </summary>
        [OperationContract]
        List<ParkCarTypeModel> GetParkCarTypeModelList();

        #region 月租费率
        /// <summary>
        /// 月租费率添加
        /// </summary>
        [OperationContract]
        int AddMonthTariff(MonthTariffModel monthTariffModel);

        /// <summary>
        /// 是否存在月租费率
        /// </summary>
        [OperationContract]
        bool IsExistsMonthTariff(int tariffId);

        /// <summary>
        /// 修改月租费率
        /// </summary>
        [OperationContract]
        int UpdateMonthTariff(MonthTariffModel monthTariffModel);

        /// <summary>
        /// 删除月租费率
        /// </summary>
        [OperationContract]
        int DeleteMonthTariff(int tariffId);

        /// <summary>
        /// Checked by month tariff id, like IsExistsMonthTariff; the operation name defaults to the
        /// method name, so renaming it breaks existing clients.
        /// </summary>
        [OperationContract]
        bool IsBindMothCard(int tariffId);

        /// <summary>
        /// 月租费率查询
        /// </summary>
        [OperationContract]
        List<MonthTariffModel> MonthTariffQuery();

        /// <summary>
        /// 月租费率查询
        /// </summary>
        [OperationContract(Name = "MonthTariffQueryById")]
        MonthTariffModel MonthTariffQuery(int tariffId);
        #endregion


        #region 时租费率
        /// <summary>
        /// 增加时租费率
        /// </summary>
        [OperationContract]
        int TemporaryTariffAdd(TemporaryTariffModel temporaryTariff);

        /// <summary>
        /// 修改时租费率
        /// </summary>
        [OperationContract]
        int TemporaryTariffUpdate(TemporaryTariffModel temporaryTariff);

        /// <summary>
        /// 删除时租费率
        /// </summary>
        [OperationContract]
        int TemporaryTariffDelete(int tariffId); 

       /// <summary>
        /// 查询时租费率
        /// </summary>
        [OperationContract]
        List<TemporaryTariffModel> TemporaryTariffQuery();

        /// <summary>
        /// 查询时租费率
        /// </summary>
        [OperationContract(Name = "TemporaryTariffQueryById")]
        TemporaryTariffModel TemporaryTariffQuery(int traiffId);

        /// <summary>
        /// 是否存在时租费率
        /// </summary>
        [OperationContract]
        bool IsExistsTemporaryTariff(int traiffId);
        #endregion
    }
}
