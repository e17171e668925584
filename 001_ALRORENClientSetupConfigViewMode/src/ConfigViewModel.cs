using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Data.SqlClient;
using System.IO.Compression;
using System.Linq.Expressions;
using System.Xml.Linq;

namespace ALROREN.Client.Setup.Config.ViewModels
{
    public partial class ConfigViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Comma-separated digits, each followed by a comma, so a lookup like "5," matches a whole
        /// digit entry and never part of another.
        /// </summary>
        private const string NUMBERS = "0,1,2,3,4,5,6,7,8,9,";

        private object _config;
        /// <summary>
        /// Separate builders for the main, PLS and ACS database connections, so each connection
        /// string is edited apart from the others.
        /// </summary>
        private SqlConnectionStringBuilder _sb;
        private SqlConnectionStringBuilder _plsSb;
        private SqlConnectionStringBuilder _acsSb;

        private string _dir;
        private XDocument _doc;

        /// <summary>
        /// Backing lists for the setup screens' bindable collections.
        /// </summary>
        private List<object> _partnerCodes;
        private List<object> _parkLocationTypes;
        private List<object> _parkGateOpenProtocols;
        private List<object> _downloadPictureTypesOnRegisterGuest;
        private List<object> _acssDoorCtrlCmds;
        private List<object> _acssDoorOpenCmds;
        private List<object> _modes;
        private List<object> _workModes;

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
