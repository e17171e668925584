/*
 * Exposes three settings held in the shared _config object as bindable properties. Each setter
 * writes and raises PropertyChanged with its own name only when the value actually differs, so
 * bound views refresh without redundant notifications.
 */
using System.ComponentModel;
using System.Dynamic;
using ALROREN.Client.Setup.Config.ViewModels;
using Newtonsoft.Json;
using System.Windows.Controls;
using TordeNia.Common;

namespace ALROREN.Client.Setup.Config.ViewModels
{
	public partial class ConfigViewModel : INotifyPropertyChanged
	{
		public string ParkLocationType
		{
			get { return _config.ParkLocationType; }
			set
			{
				if (value != _config.ParkLocationType)
				{
					_config.ParkLocationType = value;
					OnPropertyChanged("ParkLocationType");
				}
			}
		}

		public string DownloadPictureTypeOnRegisterGuest
		{
			get { return _config.DownloadPictureTypeOnRegisterGuest; }
			set
			{
				if (value != _config.DownloadPictureTypeOnRegisterGuest)
				{
					_config.DownloadPictureTypeOnRegisterGuest = value;
					OnPropertyChanged("DownloadPictureTypeOnRegisterGuest");
				}
			}
		}

		//接待登记下载人脸照片作为客户的身份证照片
		public bool FaceAsIdentityPhotoOnRegisterGuest
		{
			// Only the exact lowercase string "true" reads as true; null, "True" or any other text
			// reads as false.
			get { return _config.FaceAsIdentityPhotoOnRegisterGuest == "true"; }
			set
			{
				// Writes lowercase text so the getter's comparison round-trips. For example,
				// setting false while the stored value is null writes "false" and still notifies.
				string faceAsIdentityPhoto = value ? "true" : "false";
				if (faceAsIdentityPhoto != _config.FaceAsIdentityPhotoOnRegisterGuest)
				{
					_config.FaceAsIdentityPhotoOnRegisterGuest = faceAsIdentityPhoto;
					OnPropertyChanged("FaceAsIdentityPhotoOnRegisterGuest");
				}
			}
		}
	}
}
