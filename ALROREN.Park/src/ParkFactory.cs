/*
 * Builds the parking system's calculators, providers, chargers and services, and hands each of
 * them the same lazily opened DbContext. A customer code from ReadDbSet picks an implementation
 * first; otherwise the SystemType app setting (1 or 2) decides. Transaction calls act on that
 * shared context, so work done by objects from this factory falls inside any transaction begun
 * here.
 */
using System;
using System.Configuration;
using System.Reflection;
using ALROREN.Center.Comm;
using ALROREN.Park.Charge;
using ALROREN.Park.Controller;
using ALROREN.Park.MCardCharge;
using ALROREN.Park.SCardCharge;
using ALROREN.Park.ShoppingBill;
using ALROREN.Park.States;
using TordeNia.Common;
using TordeNia.Common.Data;
using ALROREN.Park.ScoreCard;
using System.ServiceModel;
using ALROREN.Pub;
using log4net;
using ALROREN.Center.WSModel;
using ALROREN.Center.WSProxy;
using tordenia.os.Util;
using RestSharp;
namespace ALROREN.Park
{
    public class ParkFactory : IDisposable
    {

        /// <summary>
        /// _conn is only used when Db has to create a context. The constructor that takes a
        /// DbContext never sets it.
        /// </summary>
        string _conn;
        DbContext _db;

        private int _systemType;

        protected DbContext Db
        {
            get
            {
                // The context is created on first access and then reused for every later call
                // until Dispose clears it.
                if (_db == null)
                {
                    _db = new DbContext(_conn);
                }
                return _db;
            }
        }

        public int SystemType { get => _systemType; private set => _systemType = value; }

        /// <summary>
        /// 月卡过期后入场，进场金额开关。
        /// true: 以离场时间开始计时，计算收费
        /// false: 以该月卡计费失效起，累计计时收费
        /// </summary>
        public static bool ChargeTimeByCurrTimeAfterMCardExpire
        {
            get
            {
                // The setting is read again on each access. A missing, empty or unparsable value
                // such as "yes" gives false, while bool.Parse accepts "True" or "false" in any
                // case.
                bool value = false;
                if(!string.IsNullOrEmpty(ConfigurationManager.AppSettings["ChargeTimeByCurrTimeAfterMCardExpire"]))
                {
                    try
                    {
                        value = bool.Parse(ConfigurationManager.AppSettings["ChargeTimeByCurrTimeAfterMCardExpire"]);
                    }
                    catch
                    {
                        //配置项未设置、未正确设置，则使用默认值false
                    }
                }

                return value;
            }
        }

        /// <summary>
        /// 是否要保留周月年费Call账户的数据。默认：false。
        /// </summary>
        public static bool KeepTollData
        {
            get
            {
                // Follows the same rule as the setting above: anything that does not parse as a
                // boolean falls back to false.
                bool value = false;
                if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["KeepTollData"]))
                {
                    try
                    {
                        value = bool.Parse(ConfigurationManager.AppSettings["KeepTollData"]);
                    }
                    catch
                    {
                        //配置项未设置、未正确设置，则使用默认值false
                    }
                }

                return value;
            }
        }

        /// <summary>
        /// Passing an empty string makes the next constructor fall back to the DBConnection
        /// setting.
        /// </summary>
        public ParkFactory()
            : this(String.Empty)
        {
        }

        public ParkFactory(string connectionString)
        {
            // A whitespace-only string counts as missing here, as well as null and empty.
            if (!String.IsNullOrWhiteSpace(connectionString))
            {
                _conn = connectionString;
            }
            else
            {
                _conn = ConfigurationManager.AppSettings["DBConnection"];
            }

            var aa = ConfigurationManager.AppSettings["SystemType"];
            // Int32.Parse throws if SystemType is absent or not numeric, so construction fails
            // instead of choosing a default.
            SystemType = Int32.Parse(aa);
        }

        public ParkFactory(DbContext db)
        {
            // The given context is used as is and is not created here, yet Dispose will still
            // dispose it.
            _db = db;

            var aa = ConfigurationManager.AppSettings["SystemType"];
            SystemType = Int32.Parse(aa);
        }

        public CalcBase CreateCalculator()
        {
            CalcBase calcInstance = null;

            // Customer codes are compared case-sensitively and return at once, bypassing
            // SystemType. For example, "telnevia" yields BsCalculatorTelneVia even when SystemType
            // is 1.
            string customerCode = ReadDbSet.CustomerCode;
            switch (customerCode)
            {
                case "LORROVIK":
                    calcInstance = new CsCalculatorZalvetro(Db);
                    return calcInstance;
                case "telnevia":
                    calcInstance = new BsCalculatorTelneVia(Db);
                    return calcInstance;
                case "ZENDAVIO":
                    calcInstance = new CsCalculatorZendaVio(Db);
                    return calcInstance;
                case "ralleren":
                    calcInstance = new BsCalculatorRalleren(Db);
                    return calcInstance;
            }

            // A SystemType other than 1 or 2 matches no case, so the method returns null.
            switch (SystemType)
            {
                case 1:
                    calcInstance = new CsCalculator(Db); //traditional
                    break;
                case 2:
                    calcInstance = new BsCalculator(Db);
                    break;
            }

            return calcInstance;
        }

        public ShoppingBillProvider CreateShoppingBillProvider(IShoppingBillService shoppingBillService)
        {
            ShoppingBillProvider provider = null;

            // Only "LORROVIK" gets its own provider. Every other code gets the base provider built
            // on the same service.
            string customerCode = ReadDbSet.CustomerCode;
            switch (customerCode)
            {
                case "LORROVIK":
                    provider = new ShoppingBillProviderZalvetro(shoppingBillService);
                    return provider;
            }

            provider = new ShoppingBillProvider(shoppingBillService);

            return provider;
        }

        public ScoreCardProvider CreateScoreCardProvider()
        {
            ScoreCardProvider provider = null;

            string customerCode = ReadDbSet.CustomerCode;
            // Only "telnevia" gets its own score-card provider; all other codes fall through to
            // the base one.
            switch (customerCode)
            {
                case "telnevia":
                    provider = new ScoreCardProviderTelneVia(); //月卡
                    return provider;
            }

            provider = new ScoreCardProvider();

            return provider;
        }

        public IStateProvider CreateStateProvider()
        {
            return new DefaultStateProvider(Db);
        }

        public ALROREN.Park.MCardCharge.ICharger CreateMCardCharger()
        {
            ALROREN.Park.MCardCharge.ICharger charger = null;
            // Unlike CreateControllerService, any SystemType other than 1 falls through to
            // MCardCharger. The expiry setting is passed as 1 for true and 0 for false.
            switch (SystemType)
            {
                case 1:
                    charger = new CsMCardCharger(Db, ChargeTimeByCurrTimeAfterMCardExpire ? 1 : 0);
                    break;
                case 2:
                default:
                    charger = new MCardCharger(Db, ChargeTimeByCurrTimeAfterMCardExpire ? 1 : 0);
                    break;
            }

            return charger;
        }

        public ALROREN.Park.SCardCharge.ICharger CreateSCardCharger()
        {
            return new SCardCharger(Db);
        }

        public IControllerService CreateControllerService()
        {
            IControllerService service = null;
            // A SystemType other than 1 or 2 leaves the service null.
            switch (SystemType)
            {
                case 1:
                    service = new CsControllerService(Db);
                    break;
                case 2:
                    service = new BsControllerService(Db);
                    break;
            }

            return service;
        }


        public void Dispose()
        {
            // The context is disposed whether it was created here or passed in. Nulling the field
            // makes a second call do nothing and makes Db create a new context on the next access.
            if (_db != null)
            {
                _db.Dispose();
                _db = null;
            }
        }

        /// <summary>
        /// Loads the assembly named after T's module file, then looks in T's namespace for a type
        /// named like T without its first character (IFoo maps to Foo) and builds it with the
        /// shared context.
        /// </summary>
        public T GetService<T>()
        {
            Type serviceType = typeof(T);
            Assembly ass = Assembly.LoadFrom(serviceType.Module.Name);
            Type type = ass.GetType(string.Format("{0}.{1}", serviceType.Namespace, serviceType.Name.Substring(1)));
            return (T)Activator.CreateInstance(type, Db);
        }

        public static T GetDao<T>(DbContext db)
        {
            Type daoType = typeof(T);
            // This method is static, so it reads SystemType from the settings itself instead of
            // using the instance property.
            var aa = ConfigurationManager.AppSettings["SystemType"];
            int SystemType = Int32.Parse(aa);
            string str = (SystemType == 1) ? "Cs" : "";
            // Keeps T's full name, first letter included, and appends "CsSqlServer" when
            // SystemType is 1 or "SqlServer" otherwise; for example, Ns.IFooDao maps to
            // Ns.IFooDaoCsSqlServer.
            Type type = daoType.Module.Assembly.GetType(daoType.FullName + str + "SqlServer");
            return (T)Activator.CreateInstance(type, db);
        }
        /// <summary>
        /// This static form resolves the type the same way as the instance method but passes the
        /// caller's context instead of Db.
        /// </summary>
        public static T GetService<T>(DbContext db)
        {
            Type serviceType = typeof(T);
            Assembly ass = Assembly.LoadFrom(serviceType.Module.Name);
            Type type = ass.GetType(string.Format("{0}.{1}", serviceType.Namespace, serviceType.Name.Substring(1)));
            return (T)Activator.CreateInstance(type, db);
        }

        public void BeginTransaction()
        {
            // Going through Db opens the context if needed, so later Commit and Rollback calls act
            // on this same context.
            Db.BeginTransaction();
        }

        public void CommitTransaction()
        {
            Db.Commit();
        }

        public void RollbackTransaction()
        {
            Db.Rollback();
        }
    }
}
