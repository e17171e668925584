using System.Collections.Generic;

namespace ALROREN.Park.Tariff
{
    /// <summary>
    /// Data-access contract matching ITariffService member for member, so a new service operation
    /// needs a matching method here.
    /// </summary>
    public interface TariffDao
    {
        /// <summary>
        /// 获取停车场的收费车型列表
        /// </summary>
        List<ParkCarTypeModel> GetParkCarTypeModelList();

        /// <summary>
        /// 月租费率添加
        /// </summary>
        int AddMonthTariff(MonthTariffModel monthTariffModel);

        /// <summary>
        /// 是否存在月租费率
        /// </summary>
        bool IsExistsMonthTariff(int tariffId);

        /// <summary>
        /// 修改月租费率
        /// </summary>
        int UpdateMonthTariff(MonthTariffModel monthTariffModel);

        /// <summary>
        /// 删除月租费率
        /// </summary>
        int DeleteMonthTariff(int tariffId);

        /// <summary>
        /// Reports whether any monthly card still uses this tariff; the method name is spelled as
        /// it stands and must match the service contract.
        /// </summary>
        bool IsBindMothCard(int tariffId);

        /// <summary>
        /// 月租费率查询
        /// </summary>
        List<MonthTariffModel> MonthTariffQuery();

        /// <summary>
        /// 月租费率查询
        /// </summary>
        MonthTariffModel MonthTariffQuery(int tariffId);


        /// <summary>
        /// 增加时租费率
        /// </summary>
        int TemporaryTariffAdd(TemporaryTariffModel temporaryTariff);

        /// <summary>
        /// 修改时租费率
        /// </summary>
        int TemporaryTariffUpdate(TemporaryTariffModel temporaryTariff);

        /// <summary>
        /// 删除时租费率
        /// </summary>
        int TemporaryTariffDelete(int tariffId);

        /// <summary>
        /// 查询时租费率
        /// </summary>
        List<TemporaryTariffModel> TemporaryTariffQuery();

        /// <summary>
        /// 查询时租费率
        /// </summary>
        TemporaryTariffModel TemporaryTariffQuery(int traiffId);

        /// <summary>
        /// 是否存在时租费率
        /// </summary>
        bool IsExistsTemporaryTariff(int traiffId);
        
    }
}
