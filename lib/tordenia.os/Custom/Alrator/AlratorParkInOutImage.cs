/*
 * Carries a picture that is pushed after its record, tied to that record by car park, plate and
 * image name.
 */
namespace tordenia.os.Custom.Alrator
{
    /// <summary>
    /// 车辆进出记录的图片 (记录推送之后另行推送)
    /// </summary>
    public class AlratorParkInOutImage
    {
        public string ParkCode { get; set; }
        public string Plate { get; set; }
        /// <summary>
        /// 记录中的图片名
        /// </summary>
        public string ImageName { get; set; }
        /// <summary>
        /// 图片内容 (Base64)
        /// </summary>
        public string Image { get; set; }

        /// <summary>
        /// Takes the three identifying fields from the record and the content from image, so the
        /// name matches whatever the record holds when this is called.
        /// </summary>
        public static AlratorParkInOutImage From(AlratorCarRecord record, string image)
        {
            return new AlratorParkInOutImage { ParkCode = record.ParkCode, Plate = record.Plate, ImageName = record.ImageName, Image = image };
        }
    }
}
