/*
 * Response package type for the X5013 exchange, adding nothing to ResPackage.
 */
using TordeNia.CardSystem.Server.Packages;
namespace ALROREN.Service.Packages
{
    public class X5013ResPackage : ResPackage
    {
        public X5013ResPackage()
            : base()
        {

        }
    }

}
