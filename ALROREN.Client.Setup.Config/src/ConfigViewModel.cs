/*
 * Declares state for a configuration view model that supports property change notification: a
 * comma-separated digit constant and several lists typed as plain objects.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.IO.Compression;
using System.Linq.Expressions;
using System.Xml.Linq;

namespace ALROREN.Client.Setup.Config.ViewModels
{
    public partial class ConfigViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Every digit, including 9, is followed by a comma, so the string ends with a trailing
        /// comma.
        /// </summary>
        private const string NUMBERS = "0,1,2,3,4,5,6,7,8,9,";

        /// <summary>
        /// These list fields start as null until assigned, and their elements need casting before
        /// use.
        /// </summary>
        private List<object> _partnerCodes;
        private List<object> _parkLocationTypes;
        private List<object> _parkGateOpenProtocols;
        private List<object> _downloadPictureTypesOnRegisterGuest;
        private List<object> _acssDoorCtrlCmds;
        private List<object> _acssDoorOpenCmds;
        private List<object> _modes;
        private List<object> _workModes;
    }
}
