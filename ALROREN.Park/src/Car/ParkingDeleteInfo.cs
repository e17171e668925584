/*
 * Carries the details of one deleted entry record as plain string properties, each backed by its
 * own field with no validation or conversion.
 */
using Newtonsoft.Json;

namespace ALROREN.Park.Car
{
    public class ParkingDeleteInfo
    {
        /// <summary>
        /// Every value, including the ids and both times, is held as a string, so no parsing or
        /// date-format check happens here; all start as null.
        /// </summary>
        private string _cardInId;
        private string _inLicensePlate;
        /// <summary>
        /// Entry and deletion times are text in whatever format the producer wrote; comparing them
        /// as strings only orders correctly if both use the same sortable format.
        /// </summary>
        private string _inDateTime;
        private string _photoIn;
        private string _controllerName;
        private string _deleteTime;
        private string _deleteOperator;
        private string _remark;

        /// <summary>
        /// The property names keep their lower-case and underscore spelling; serializers that map
        /// by member name use these names as keys, so renaming one changes the serialized shape.
        /// </summary>
        public string cardInID
        {
            get
            {
                return this._cardInId;
            }
            set
            {
                this._cardInId = value;
            }
        }
        public string inLicensePlate
        {
            get
            {
                return this._inLicensePlate;
            }
            set
            {
                this._inLicensePlate = value;
            }
        }
        public string inDateTime
        {
            get
            {
                return this._inDateTime;
            }
            set
            {
                this._inDateTime = value;
            }
        }
        public string photo_In
        {
            get
            {
                return this._photoIn;
            }
            set
            {
                this._photoIn = value;
            }
        }
        public string controllerName
        {
            get
            {
                return this._controllerName;
            }
            set
            {
                this._controllerName = value;
            }
        }
        public string deleteTime
        {
            get
            {
                return this._deleteTime;
            }
            set
            {
                this._deleteTime = value;
            }
        }
        public string deleteOperator
        {
            get
            {
                return this._deleteOperator;
            }
            set
            {
                this._deleteOperator = value;
            }
        }
        public string remark
        {
            get
            {
                return this._remark;
            }
            set
            {
                this._remark = value;
            }
        }
    }   
}
